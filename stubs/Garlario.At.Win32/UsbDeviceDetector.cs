// Stand-in for Garlario.At.Communication.Detector.UsbDeviceDetector, which listens to Windows device arrival / removal
// notifications (WM_DEVICECHANGE). Windows sends none here and no USB reader can come or go, so the events are never
// raised.
using System;

namespace Garlario.At.Communication.Detector
{
    public class UsbDeviceDetector : IDisposable
    {
        public delegate void DeviceDiscoveredHandler(object sender, EventArgs e);
        public delegate void DeviceRemovedHandler(object sender, EventArgs e);

        public event DeviceDiscoveredHandler OnDeviceDiscovered;
        public event DeviceRemovedHandler OnDeviceRemoved;

        private string m_sUSBDescription = String.Empty;

        /// <summary>
        /// Device path of the device whose removal is watched.
        /// </summary>
        public string USBDescription
        {
            set { m_sUSBDescription = value; }
        }

        public void Dispose()
        {
            OnDeviceDiscovered = null;
            OnDeviceRemoved = null;
        }
    }
}
