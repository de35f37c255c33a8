// Stand-in for the outside USB driver library (class UsbIo and the USB device descriptor): the driver does not exist
// on this machine. A device is looked up by its index among the present devices of the reader's interface class
// (Garlario.At.Win32.Files, where that class has no device here), so OpenDevice fails with "device not found" and
// every call on the unopened device fails with "device not open", as on a PC with no USB reader attached.
using System;
using System.Runtime.CompilerServices;
using Garlario.At.Common;
using Garlario.At.Win32;

[assembly: InternalsVisibleTo("Garlario.At.Communication.Port.USB")]

namespace Garlario.At.Communication.Port
{
    /// <summary>
    /// Standard USB device descriptor (USB 2.0, 9.6.1); offset 15 holds the index of the product string.
    /// </summary>
    public struct USB_DEVICEDESCRIPTOR
    {
        public byte iProduct;

        public USB_DEVICEDESCRIPTOR(ref byte[] raw)
        {
            iProduct = raw[15];
        }
    }

    public class UsbIo : IDisposable
    {
        protected const uint USBIO_ERR_SUCCESS = 0x00000000;
        protected const uint USBIO_ERR_DEVICE_NOT_FOUND = 0xE0001100;
        protected const uint USBIO_ERR_DEVICE_NOT_OPEN = 0xE0001102;
        private const string GUID_DEVICECLASS = "325ddf96-938c-11d3-9e34-0080c82727f4";

        protected IntPtr hFile = IntPtr.Zero;
        protected uint lastError = USBIO_ERR_SUCCESS;
        protected bool isoverlap = false;
        protected IntPtr overlapped = IntPtr.Zero;
        protected int readTimeout = 0;
        protected int writeTimeout = 0;
        protected CommunicationLogging m_oLogging = new CommunicationLogging("USB");

        // The open device's string descriptors (none without a device).
        private string m_sInstrumentName = "";
        private string m_sAlias = "";
        private string m_sSerialNumber = "";
        private string m_sInstrumentType = "";
        private string m_sBuiltInStacker = "";
        private string m_sVendorID = "";
        private string m_sProductID = "";

        public UsbIo()
        {
        }

        public string InstrumentName { get { return m_sInstrumentName; } }
        public string Alias { get { return m_sAlias; } }
        public string SerialNumber { get { return m_sSerialNumber; } }
        public string InstrumentType { get { return m_sInstrumentType; } }
        public string BuiltInStacker { get { return m_sBuiltInStacker; } }
        public string VendorID { get { return m_sVendorID; } }
        public string ProductID { get { return m_sProductID; } }

        public int ReadTimeout { set { readTimeout = value; } }
        public int WriteTimeout { set { writeTimeout = value; } }

        public uint LastError { get { return lastError; } }

        /// <summary>
        /// Opens the device with the given index among the present devices of the reader's interface class.
        /// </summary>
        public bool OpenDevice(uint deviceNumber, bool bOverlapped)
        {
            CloseDevice();
            Guid classGuid = new Guid(GUID_DEVICECLASS);
            IntPtr deviceInfoSet = Files.SetupDiGetClassDevs(ref classGuid, IntPtr.Zero, IntPtr.Zero,
                Files.DIGCF_PRESENT | Files.DIGCF_DEVICEINTERFACE);
            Files.SP_DEVICE_INTERFACE_DATA interfaceData = new Files.SP_DEVICE_INTERFACE_DATA(GUID_DEVICECLASS);
            // Opening needs the driver's handle to a present device; the class has no present device here.
            Files.SetupDiEnumDeviceInterfaces(deviceInfoSet, IntPtr.Zero, ref classGuid, deviceNumber, ref interfaceData);
            lastError = USBIO_ERR_DEVICE_NOT_FOUND;
            m_oLogging.Info("OpenDevice(" + deviceNumber + "): no such device (" + Files.GetErrorMessage() + ")");
            return false;
        }

        internal virtual void CloseDevice()
        {
            hFile = IntPtr.Zero;
            isoverlap = false;
        }

        public virtual void Dispose()
        {
            CloseDevice();
        }

        // No handle is ever open here (see OpenDevice): each call on the device fails with "device not open".

        /// <summary>
        /// True when another client holds the device; nothing holds a device that is not open.
        /// </summary>
        public bool InUse()
        {
            return false;
        }

        public void ReadDescriptors()
        {
            NotOpen();
        }

        public string GetDescriptorString(byte index)
        {
            NotOpen();
            return "";
        }

        public bool SetConfiguration()
        {
            return NotOpen();
        }

        public bool Unconfigure()
        {
            return NotOpen();
        }

        public bool AbortPipe()
        {
            return NotOpen();
        }

        public bool ResetPipe()
        {
            return NotOpen();
        }

        private bool NotOpen()
        {
            lastError = USBIO_ERR_DEVICE_NOT_OPEN;
            return false;
        }
    }
}
