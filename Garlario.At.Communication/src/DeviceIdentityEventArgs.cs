using System;

namespace Garlario.At.Communication
{
    /// <summary>
    /// Event data carrying the identity of a detected device.
    /// </summary>
    public class DeviceIdentityEventArgs : EventArgs
    {
        #region Members

        private DeviceIdent m_oDeviceIdent;

        #endregion

        #region Properties

        public DeviceIdent DeviceIdent
        {
            get { return m_oDeviceIdent; }
            set { m_oDeviceIdent = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of the DeviceIdentityEventArgs class.
        /// </summary>
        /// <param name="sArgArray">The identity fields of the detected device, led by its port.</param>
        public DeviceIdentityEventArgs(String[] sArgArray)
        {
            // Expects 8 fields: the port first, then the seven fields DeviceIdent takes.
            if (sArgArray.Length != 8)
            {
                throw new ArgumentException("Wrong number of parameters in DeviceIdentity");
            }
            // First entry is port - will be removed - adapt array 
            // This is a hack, because Didentity return port via UPIDENT but do not put into DeviceIdent
            Array.Reverse(sArgArray);
            // Reverse, cut to 7, reverse again drops the first element: [port, a..g] becomes
            // [a..g]. The first Reverse acts on the caller's array, which is left in reversed
            // order.
            Array.Resize(ref sArgArray, 7);
            Array.Reverse(sArgArray);

            this.DeviceIdent = new DeviceIdent(sArgArray);
        }

        /// <summary>
        /// Creates a new instance of the DeviceIdentityEventArgs class.
        /// </summary>
        /// <param name="oIdent">The DeviceIdent of the detected device.</param>
        public DeviceIdentityEventArgs(DeviceIdent oIdent)
        {
            this.DeviceIdent = oIdent;
        }
        #endregion

    }
}
