using System.Windows.Forms;
using System.Threading;
 

namespace Garlario.At.Communication.Port {
    /// <summary>
    /// Touchy serial port interface
    /// </summary>
    public interface IPort {

        #region Public Members

        /// <summary>
        /// The port status which has been opened 
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// The PortName
        /// </summary>
        string[] PortNames { get; }

        /// <summary>
        /// The port configuration parameters
        /// </summary>
        string[] PortParams { get; }

        /// <summary>
        /// Per instance a port must have a special type like comSerial, comUSB
        /// </summary>
        string PortType { get; }

        /// <summary>
        /// The port description if available. 
        /// For example in case of the USBSerialPort, this can be the entry in the hardware manager, e.g. '"Device name' on COM60' 
        /// </summary>
        string PortDescription { get; }

        /// <summary>
        /// Size of the internal read buffer
        /// </summary>
        int ReadBufferSize { get; set; }

        /// <summary>
        /// Size of the internal write buffer.
        /// If the port performs no internal buffering, the implementation of this interface should simply store the value.
        /// </summary>
        int WriteBufferSize { get; set; }

        /// <summary>
        /// Sets how long a blocking Read waits before it gives up.
        /// </summary>
        int ReadTimeout { get; set; }

        /// <summary>
        /// Sets how long a blocking Write waits before it gives up.
        /// </summary>
        int WriteTimeout { get; set; }

        /// <summary>
        /// Returns the number of available unreceived data
        /// </summary>
        int BytesToRead { get; }

        /// <summary>
        /// Returns the number of unsent data
        /// </summary>
        int BytesToWrite { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears the read buffer.
        /// </summary>
        void ClearReadBuffer();

        /// <summary>
        /// Clears the write buffer.
        /// </summary>
        void ClearWriteBuffer();

        /// <summary>
        /// Occurs after a successful read.
        /// </summary>
        AutoResetEvent ReadDataEvent { get; }

        /// <summary>
        /// This callback lets the port forward instrument text messages to the caller.
        /// </summary>
        InstrumentNotification InstrumentNotification {
            get;
            set;
        }
        #endregion


        #region Such

        /// <summary>
        /// Creates a port for the given name and parameters, which are in the same format that Open
        /// takes.
        /// </summary>
        IPortCom CreatePort(string portName, string portParams);
        /// <summary>
        /// Returns the detector that identifies devices on this port type by using validators.
        /// </summary>
        IPortDeviceDetection GetPortDeviceDetection();
        /// <summary>
        /// Returns the detector that pings devices on this port type by using ping entries.
        /// </summary>
        IPortPingDetection GetPortPingDetection();
        
        #endregion

    }
}
