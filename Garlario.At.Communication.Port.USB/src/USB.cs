/*
 * Drives a USB instrument as a port named "USBn": the Windows SetupAPI lists the interface paths
 * of one device class, and the chosen index is opened. On it the port binds a read pipe, a write
 * pipe and an optional state-channel pipe, and a background thread moves every received block into
 * the read queue inherited from PortCommon. Write goes straight to the write pipe with up to three
 * attempts, while Read only drains the queue that the receive thread fills. A UsbDeviceDetector
 * watches for removal while the port is open and for arrival after a removal; with AutoReconnect
 * set, an arrival reopens the last port name and parameters. The state channel runs a second
 * thread whose status, held in an int, moves between StartPending, Watching, StopPending and
 * NotWatching and is reported through OnParser. Open must come before Write, StartReading and the
 * WriteTimeout setter, and Close or Dispose tears the connection down in a fixed order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Text;

using Garlario.At.Common;
using Garlario.At.Common.Data;
using Garlario.At.Common.Forms;
using Garlario.At.Win32;
using Garlario.At.Communication.Common;
using Garlario.At.Communication.Detector;

using Garlario.At.Communication;

namespace Garlario.At.Communication.Port
{
	/// <summary>
	/// Implements the port, device-detection and state-channel interfaces in one object. CreatePort
	/// makes a fresh opened instance per port, and GetPortDeviceDetection hands out this same
	/// instance.
	/// </summary>
	public class USB : PortCommon, IPortCom, IPort, IPortDeviceDetection, IStateChannel, IDisposable
	{
	/// <summary>
	/// Name and parameter string of the most recent Open call. They are kept after Close so
	/// OnNewDeviceFound can reopen the same port when AutoReconnect is set; an empty name disables
	/// that reopen.
	/// </summary>
	private string m_sLastPortName = "";
	private string m_sLastPortParams = "";
		
	/// <summary>
	/// Raised with this port after a removal has been handled and the port disposed. When it has a
	/// handler, the exception listeners are not told of the removal.
	/// </summary>
	public event RemoveDeviceHandler RemoveDevice;

	/// <summary>
	/// Raised only after OnNewDeviceFound has reopened the port under AutoReconnect.
	/// </summary>
	public event NewDeviceFoundHandler NewDeviceFound;

	/// <summary>
	/// Backing field of USBDescription: the interface path found for the open index, or empty when
	/// closed.
	/// </summary>
	string m_sUSBDescription = String.Empty;

	#region Members

	/// <summary>
	/// Enumeration index parsed from the digits after "USB" in the port name. The same number
	/// selects the device handle and each pipe in OpenDevice.
	/// </summary>
	int m_nPortNumber = -1;
		/// <summary>
		/// Count of interface paths found by the last enumeration; it also sizes m_Ports.
		/// </summary>
		int m_nNumberOfDevices = 0;

	string m_sGarlarioDeviceGuid = "{325ddf96-938c-11d3-9e34-0080c82727f4}";

	/// <summary>
	/// Control handle of the opened device. Open creates it, reads its descriptors and sets its
	/// configuration, and Close closes and disposes it.
	/// </summary>
	UsbIo m_oUsbDevice = null;
	/// <summary>
	/// Pipes opened on the same device index and bound to the endpoint addresses below. The
	/// state-channel pipe is set back to null when its endpoint cannot be bound, which is what
	/// SupportsStateChannel reports.
	/// </summary>
	UsbIoPipe m_oUsbReadPipe = null;
	UsbIoPipe m_oUsbWritePipe = null;
	UsbIoPipe m_oUsbStateChannelPipe;
	/// <summary>
	/// Receive thread running ReceivedThread, next to the state thread running Reading. Only Open
	/// starts the first, and only StartReading starts the second.
	/// </summary>
	Thread m_oThread = null;
	Thread m_oStateChannelReadingThread;

	const byte m_ReadPipeNumber = 0x81; // IN (from device to USB); do not use 82!
	const byte m_WritePipeNumber = 0x02; // OUT (from USB to device)
	const byte m_StateChannelPipeNumber = 0x83; // IN (state channel)
	
	/// <summary>
	/// Default receive buffer length in bytes. It is already a multiple of 64, so the
	/// ReadBuffersize setter keeps it unchanged, and it also sizes the state-channel buffer.
	/// </summary>
	const int READ_BUFFERSIZE = 1024;
	/// <summary>
	/// Read-pipe error count at which ReadData stops the receive loop instead of aborting and
	/// resetting the pipe once more.
	/// </summary>
	const int MAX_ERRORCOUNT = 5;
	const int m_iReadBuffersizeStateChannel = 1024;

	/// <summary>
	/// Stop flag of the receive loop. Close sets it before closing the pipes, and ReadData sets it
	/// on terminal driver codes or on an exception.
	/// </summary>
	private bool m_bThreadTerminated;
	/// <summary>
	/// Receive buffer handed to the read pipe; only the ReadBuffersize setter replaces it.
	/// </summary>
	byte[] readBuffer;
	uint readBuffersize;

	/// <summary>
	/// Plug-and-play watcher. While the port is open it is subscribed to removals; after a removal
	/// it is rebuilt and subscribed to arrivals.
	/// </summary>
	UsbDeviceDetector m_oDeviceDetector = null;

	bool m_bAutoReconnect = false;

	private FormConnectionChanged m_Form;

	/// <summary>
	/// Time the last data block arrived, used to measure how long queueing it and signalling
	/// readers took.
	/// </summary>
	private DateTime m_oCurrentDateTime;
	private TimeSpan m_oTimeSpan;
	/// <summary>
	/// Identity sent with every state-channel notification. Open builds it only when the state pipe
	/// was bound.
	/// </summary>
	private DeviceIdent m_oDeviceIdent;
	/// <summary>
	/// Last status code returned by the state pipe.
	/// </summary>
	private uint m_iUsbStatus;
	private byte[] m_oReadBufferStateChannel;

	private CommunicationLogging m_oLogging = new CommunicationLogging("USB");
	private CommunicationLogging m_oLoggingStateChannel = new CommunicationLogging("StateChannel");
	private IDecoding m_oDecoder = new RDNetDecoding();
	/// <summary>
	/// Channel state held as an int from StateOfChannel rather than as ChannelStatus, so
	/// Interlocked.Exchange(ref int, int) can update it across threads.
	/// </summary>
	private int m_eWatchingStatus = StateOfChannel.NotWatching;

	#endregion
	
	#region Constructors

	/// <summary>
	/// Prepares an unopened port. The buffer setter keeps READ_BUFFERSIZE as it is, a detector is
	/// attached for arrivals only, and the current interface paths are counted to fill m_Ports with
	/// the names USB0 to USBn-1, the format Open parses. With three devices present, m_Ports
	/// becomes USB0, USB1, USB2.
	/// </summary>
	public USB()
	{
		m_oLogging.ShowAscii = true;
		m_oLogging.Info("Instantiate a USB class object.");
		RemoveDevice = null;
		NewDeviceFound = null;
		m_sPortType = "USB";
		m_sPortDescription = String.Empty;
		m_bDevicesOnPortDetection = true;
		m_bThreadTerminated = false;
		ReadBuffersize = READ_BUFFERSIZE;
		Debug.WriteLine("ctor object = " + this.GetHashCode());
		if (m_oDeviceDetector == null)
		{
			m_oDeviceDetector = new UsbDeviceDetector();
			m_oDeviceDetector.OnDeviceDiscovered += new UsbDeviceDetector.DeviceDiscoveredHandler(DeviceDiscovered);
		}
		Array devicePathNames = USB.GetDevices();
		m_nNumberOfDevices = devicePathNames.Length;
		m_Ports = new string[m_nNumberOfDevices];

		m_oLogging.Info("Enumerate USB ports; " + m_nNumberOfDevices + " ports found");
		for (int port = 0; port < m_nNumberOfDevices; port++)
		{
			m_Ports[port] = "USB" + port;
		}
		// Single entry offered through the inherited m_Params list.
		m_Params = new string[1];
		m_Params[0] = "vendorIDonly=1234";

		m_oReadBufferStateChannel = new byte[READ_BUFFERSIZE];
	}
	#endregion

	#region Error Messages

	/// <summary>
	/// Maps driver status codes to their symbolic names for log and exception text. Codes not in
	/// the table fall through to the system message in GetErrorMessage.
	/// </summary>
	private static readonly Dictionary<uint, string> s_UsbIoErrorNames = new Dictionary<uint, string>
	{
		{ 0x00000000, "USBIO_ERR_SUCCESS" },
		{ 0xE0000001, "USBIO_ERR_CRC" },
		{ 0xE0000002, "USBIO_ERR_BTSTUFF" },
		{ 0xE0000003, "USBIO_ERR_DATA_TOGGLE_MISMATCH" },
		{ 0xE0000004, "USBIO_ERR_STALL_PID" },
		{ 0xE0000005, "USBIO_ERR_DEV_NOT_RESPONDING" },
		{ 0xE0000006, "USBIO_ERR_PID_CHECK_FAILURE" },
		{ 0xE0000007, "USBIO_ERR_UNEXPECTED_PID" },
		{ 0xE0000008, "USBIO_ERR_DATA_OVERRUN" },
		{ 0xE0000009, "USBIO_ERR_DATA_UNDERRUN" },
		{ 0xE000000A, "USBIO_ERR_RESERVED1" },
		{ 0xE000000B, "USBIO_ERR_RESERVED2" },
		{ 0xE000000C, "USBIO_ERR_BUFFER_OVERRUN" },
		{ 0xE000000D, "USBIO_ERR_BUFFER_UNDERRUN" },
		{ 0xE000000F, "USBIO_ERR_NOT_ACCESSED" },
		{ 0xE0000010, "USBIO_ERR_FIFO" },
		{ 0xE0000011, "USBIO_ERR_XACT_ERROR" },
		{ 0xE0000012, "USBIO_ERR_BABBLE_DETECTED" },
		{ 0xE0000013, "USBIO_ERR_DATA_BUFFER_ERROR" },
		{ 0x00000103, "USBIO_ERR_NO_MORE_ITEMS" },
		{ 0xE0000030, "USBIO_ERR_ENDPOINT_HALTED" },
		{ 0xE0000100, "USBIO_ERR_NO_MEMORY" },
		{ 0xE0000200, "USBIO_ERR_INVALID_URB_FUNCTION" },
		{ 0xE0000300, "USBIO_ERR_INVALID_PARAMETER" },
		{ 0xE0000400, "USBIO_ERR_ERROR_BUSY" },
		{ 0xE0000500, "USBIO_ERR_REQUEST_FAILED" },
		{ 0xE0000600, "USBIO_ERR_INVALID_PIPE_HANDLE" },
		{ 0xE0000700, "USBIO_ERR_NO_BANDWIDTH" },
		{ 0xE0000800, "USBIO_ERR_INTERNAL_HC_ERROR" },
		{ 0xE0000900, "USBIO_ERR_ERROR_SHORT_TRANSFER" },
		{ 0xE0000A00, "USBIO_ERR_BAD_START_FRAME" },
		{ 0xE0000B00, "USBIO_ERR_ISOCH_REQUEST_FAILED" },
		{ 0xE0000C00, "USBIO_ERR_FRAME_CONTROL_OWNED" },
		{ 0xE0000D00, "USBIO_ERR_FRAME_CONTROL_NOT_OWNED" },
		{ 0xE0000E00, "USBIO_ERR_NOT_SUPPORTED" },
		{ 0xE0000F00, "USBIO_ERR_INVALID_CONFIGURATION_DESCRIPTOR" },
		{ 0xE8001000, "USBIO_ERR_INSUFFICIENT_RESOURCES" },
		{ 0xE0002000, "USBIO_ERR_SET_CONFIG_FAILED" },
		{ 0xE0003000, "USBIO_ERR_USBD_BUFFER_TOO_SMALL" },
		{ 0xE0004000, "USBIO_ERR_USBD_INTERFACE_NOT_FOUND" },
		{ 0xE0005000, "USBIO_ERR_INVALID_PIPE_FLAGS" },
		{ 0xE0006000, "USBIO_ERR_USBD_TIMEOUT" },
		{ 0xE0007000, "USBIO_ERR_DEVICE_GONE" },
		{ 0xE0008000, "USBIO_ERR_STATUS_NOT_MAPPED" },
		{ 0xE0010000, "USBIO_ERR_CANCELED" },
		{ 0xE0020000, "USBIO_ERR_ISO_NOT_ACCESSED_BY_HW" },
		{ 0xE0030000, "USBIO_ERR_ISO_TD_ERROR" },
		{ 0xE0040000, "USBIO_ERR_ISO_NA_LATE_USBPORT" },
		{ 0xE0050000, "USBIO_ERR_ISO_NOT_ACCESSED_LATE" },
		{ 0xE0001000, "USBIO_ERR_FAILED" },
		{ 0xE0001001, "USBIO_ERR_INVALID_INBUFFER" },
		{ 0xE0001002, "USBIO_ERR_INVALID_OUTBUFFER" },
		{ 0xE0001003, "USBIO_ERR_OUT_OF_MEMORY" },
		{ 0xE0001004, "USBIO_ERR_PENDING_REQUESTS" },
		{ 0xE0001005, "USBIO_ERR_ALREADY_CONFIGURED" },
		{ 0xE0001006, "USBIO_ERR_NOT_CONFIGURED" },
		{ 0xE0001007, "USBIO_ERR_OPEN_PIPES" },
		{ 0xE0001008, "USBIO_ERR_ALREADY_BOUND" },
		{ 0xE0001009, "USBIO_ERR_NOT_BOUND" },
		{ 0xE000100A, "USBIO_ERR_DEVICE_NOT_PRESENT" },
		{ 0xE000100B, "USBIO_ERR_CONTROL_NOT_SUPPORTED" },
		{ 0xE000100C, "USBIO_ERR_TIMEOUT" },
		{ 0xE000100D, "USBIO_ERR_INVALID_RECIPIENT" },
		{ 0xE000100E, "USBIO_ERR_INVALID_TYPE" },
		{ 0xE000100F, "USBIO_ERR_INVALID_IOCTL" },
		{ 0xE0001010, "USBIO_ERR_INVALID_DIRECTION" },
		{ 0xE0001011, "USBIO_ERR_TOO_MUCH_ISO_PACKETS" },
		{ 0xE0001012, "USBIO_ERR_POOL_EMPTY" },
		{ 0xE0001013, "USBIO_ERR_PIPE_NOT_FOUND" },
		{ 0xE0001014, "USBIO_ERR_INVALID_ISO_PACKET" },
		{ 0xE0001015, "USBIO_ERR_OUT_OF_ADDRESS_SPACE" },
		{ 0xE0001016, "USBIO_ERR_INTERFACE_NOT_FOUND" },
		{ 0xE0001017, "USBIO_ERR_INVALID_DEVICE_STATE" },
		{ 0xE0001018, "USBIO_ERR_INVALID_PARAM" },
		{ 0xE0001019, "USBIO_ERR_DEMO_EXPIRED" },
		{ 0xE000101A, "USBIO_ERR_INVALID_POWER_STATE" },
		{ 0xE000101B, "USBIO_ERR_POWER_DOWN" },
		{ 0xE000101C, "USBIO_ERR_VERSION_MISMATCH" },
		{ 0xE000101D, "USBIO_ERR_SET_CONFIGURATION_FAILED" },
		{ 0xE0001080, "USBIO_ERR_VID_RESTRICTION" },
		{ 0xE0001081, "USBIO_ERR_ISO_RESTRICTION" },
		{ 0xE0001082, "USBIO_ERR_BULK_RESTRICTION" },
		{ 0xE0001083, "USBIO_ERR_EP0_RESTRICTION" },
		{ 0xE0001084, "USBIO_ERR_PIPE_RESTRICTION" },
		{ 0xE0001085, "USBIO_ERR_PIPE_SIZE_RESTRICTION" },
		{ 0xE0001086, "USBIO_ERR_CONTROL_RESTRICTION" },
		{ 0xE0001087, "USBIO_ERR_INTERRUPT_RESTRICTION" },
		{ 0xE0001100, "USBIO_ERR_DEVICE_NOT_FOUND" },
		{ 0xE0001102, "USBIO_ERR_DEVICE_NOT_OPEN" },
		{ 0xE0001104, "USBIO_ERR_NO_SUCH_DEVICE_INSTANCE" },
		{ 0xE0001105, "USBIO_ERR_INVALID_FUNCTION_PARAM" },
		{ 0xE0001106, "USBIO_ERR_LOAD_SETUP_API_FAILED" },
		{ 0xF0000001, "USBIO_ERR_TERMINATED" }
	};

	/// <summary>
	/// Describes the last system error code of the calling thread, using the lookup below.
	/// </summary>
	internal static string GetErrorMessage()
	{
		return GetErrorMessage(Files.GetLastError());
	}

	/// <summary>
	/// Returns the symbolic name wrapped in a short sentence when the code is in the table.
	/// Otherwise it returns the text that Files.GetErrorMessage gives for the code.
	/// </summary>
	internal static string GetErrorMessage(uint errorCode)
	{
		string sErrorName;
		if (s_UsbIoErrorNames.TryGetValue(errorCode, out sErrorName))
		{
			return "Error " + sErrorName + "occured.";
		}
		return Files.GetErrorMessage(errorCode);
	}

	#endregion

	#region Inherited Implementation (IDisposable)

	/// <summary>
	/// Closes the port and disposes the connection dialog. Open calls it on failure and
	/// OnRemoveDevice calls it on removal. The instance can be opened again afterwards, because
	/// Open recreates the device and the pipes.
	/// </summary>
	public void Dispose()
	{
		m_oLogging.Info("Dispose USB class instance");
		Debug.WriteLine("Dispose called");
		Close();
		if (m_Form != null)
		{
			m_oLogging.Debug("Calling USB FormConnectionChanged dispose function");
			m_Form.Dispose();
			m_Form = null;
		}
		m_oLogging.Debug("Suppress finalize call for USB class instance.");
		GC.SuppressFinalize(this);
	}
	#endregion

	#region IPortCom
	public CommunicationLogging Logger
	{
		get { return m_oLogging; }
	}

	/// <summary>
	/// Stored only. Open copies the value to every pipe it opens, so a change reaches the pipes at
	/// the next Open.
	/// </summary>
	public int ReadTimeout
	{
		get { return m_iReadTimeout; }
		set { m_iReadTimeout = value; }
	}

	/// <summary>
	/// The setter pushes the value to the read and write pipes at once, so it needs an open port.
	/// Open also copies the stored value to all three pipes.
	/// </summary>
	public int WriteTimeout
	{
		get { return m_iWriteTimeout; }
		set
		{
			m_iWriteTimeout = value;
			m_oUsbReadPipe.WriteTimeout = m_iWriteTimeout;
			m_oUsbWritePipe.WriteTimeout = m_iWriteTimeout;
		}
	}

	public string DeviceGuid
	{
		get { return m_sGarlarioDeviceGuid; }
		set { m_sGarlarioDeviceGuid = value; }
	}

	/// <summary>
	/// Rounds the requested size up to a multiple of 64 bytes, with a floor of 64, and reallocates
	/// the receive buffer only when the size changes. For example, 30 gives 64. For 100 the low
	/// bits are 36, so (100 &amp; ~63) + 64 = 128. A request of 128 stays 128.
	/// </summary>
	public uint ReadBuffersize
	{
		set
		{
			if (value < 64)
				value = 64;
			else
				if ((value & 0x3f) != 0)
				value = (value & 0xffffffc0) + 64;

			if (readBuffersize != value)
			{
				readBuffersize = value;
				readBuffer = new byte[value];
				
				// The state-channel buffer is reset to its fixed length whenever the receive
				// buffer changes size; its length does not follow the requested value.
				m_oReadBufferStateChannel = new byte[READ_BUFFERSIZE];
			}
		}
		get
		{
			return readBuffersize;
		}
	}

	public bool AutoReconnect
	{
		get { return m_bAutoReconnect; }
		set { m_bAutoReconnect = value; }
	}

	/// <summary>
	/// True from a successful bind of the state endpoint in Open until Close disposes that pipe.
	/// </summary>
	public bool SupportsStateChannel
	{
		get { return m_oUsbStateChannelPipe != null; }
	}
	#endregion
	#region Device On Port Detection

	/// <summary>
	/// Detector callbacks act only for the detector this instance currently holds, so a detector
	/// from an earlier open or from another port does not reach this port's handlers.
	/// </summary>
	private void DeviceRemoved(Object o, EventArgs e)
	{
		Debug.WriteLine("DeviceRemoved called object = " + this.GetHashCode());
		UsbDeviceDetector det = o as UsbDeviceDetector;
		if (det != null)
		{
			if (det == m_oDeviceDetector)
			{
				OnRemoveDevice();
			}
		}
	}
		
	private void DeviceDiscovered(Object o, EventArgs e)
	{
		Debug.WriteLine("DeviceDiscovered called object = " + this.GetHashCode());
		UsbDeviceDetector det = o as UsbDeviceDetector;
		if (det != null)
		{
			if (det == m_oDeviceDetector)
			{
				OnNewDeviceFound();
			}
		}
	}
	
	/// <summary>
	/// Handles a removal signal. Unless the check below returns early, it disposes the port,
	/// notifies either the RemoveDevice handlers or the exception listeners, and rebuilds the
	/// detector to wait for arrivals.
	/// </summary>
	internal void OnRemoveDevice()
	{
		// The early return is taken only when a string read through the descriptor's product index
		// is non-empty and equals the device's instrument name. Any exception, such as one raised
		// with no device object, falls through to the removal path.
		try
		{
			// Check if the correct device has been removed (serial numbers)
			byte[] descriptorBytes = new byte[256];
			USB_DEVICEDESCRIPTOR descriptor = new USB_DEVICEDESCRIPTOR(ref descriptorBytes);
			string sSerial = m_oUsbDevice.GetDescriptorString(descriptor.iProduct);
			if (m_oUsbDevice.InstrumentName==sSerial && sSerial!="")
			{
				m_oLogging.Info("Ignore OnRemoveDevice called for " + this.USBDescription );
				return; // not the same device => sth. else has been removed
			}
		}
		catch
		{
			// ignore every errors (later)
		}
		m_oLogging.Info("OnRemoveDevice called for " + this.USBDescription );
		Debug.WriteLine("OnRemoveDevice called for " + this.USBDescription);
		// Dispose runs Close, which sets the detector to null, so the detector rebuilt below is a
		// fresh one.
		Dispose();
				
		if (RemoveDevice!=null)
		{
			RemoveDevice(this);
		}
		else
		{
			// With AutoReconnect on and no RemoveDevice handler, the removal is reported to
			// nobody; a later arrival then reopens the port through OnNewDeviceFound.
			if (AutoReconnect==false)
			{
				
				Debug.WriteLine("Inform clients about device removal");
				DeviceRemovedException oEx = new DeviceRemovedException(String.Format("Device {0} removed.\nConnection will be released.", m_sPortDescription));
				// inform clients outside of the communication
				foreach (ExceptionListener listener in m_ExceptionListeners)
				{
					listener(this, oEx);
				}

			}
		}
		// prepare device detector for new device
		if (m_oDeviceDetector == null)
		{
			// The new detector subscribes only to arrivals, so OnNewDeviceFound can reopen the
			// port. Open replaces it with a detector subscribed to removals.
			m_oDeviceDetector = new UsbDeviceDetector();
			m_oDeviceDetector.OnDeviceDiscovered += new UsbDeviceDetector.DeviceDiscoveredHandler(DeviceDiscovered);
		}
		m_sPortDescription = String.Empty;
	}

	/// <summary>
	/// Reopens the last used port name and parameters when AutoReconnect is on. Exceptions from
	/// Open are not caught here, and NewDeviceFound is raised only after Open has returned.
	/// </summary>
	internal void OnNewDeviceFound()
	{
		// try to reopen port
		if (AutoReconnect == true && m_sLastPortName != "")
		{
			this.Open(m_sLastPortName, m_sLastPortParams);

			m_oLogging.Info("OnNewDeviceFound called for " + this.USBDescription );
			if (NewDeviceFound!=null)
			{
				NewDeviceFound(this);
			}   
		}			
	}
	
	/// <summary>
	/// Setting it also updates the detector when one exists. Open sets it to the interface path of
	/// the opened index, and Close sets it to empty.
	/// </summary>
	internal string USBDescription
	{
		private set
		{
			m_sUSBDescription=value;
			if (m_oDeviceDetector!=null) m_oDeviceDetector.USBDescription=value;
		}
		get
		{
			return m_sUSBDescription;
		}
	}

	/// <summary>
	/// Returns a new, already opened instance. If Open fails, that instance has already disposed
	/// itself, and the wrapped exception reaches the caller.
	/// </summary>
	public override IPortCom CreatePort(string portName, string portParams)
	{
		m_oLogging.Info("Create a new IPortCom interface.");
		// Port Name to handle
		USB hPort = new USB();

		hPort.Open(portName, portParams);
		return hPort;
	}

	public override IPortDeviceDetection GetPortDeviceDetection()
	{
		return this;
	}

	public override IPortPingDetection GetPortPingDetection()
	{
		return null;
	}

	#endregion

	#region IPortDeviceDetection Members

	/// <summary>
	/// Lists matching devices while the port is closed, trying each validator in turn on each
	/// enumerated index. An index counts when it opens, is not in use, and a validator accepts its
	/// instrument name and alias; the first accepting validator supplies the driver data and ends
	/// the validator loop. Returned entries keep their raw index, so skipping USB0 and USB1 still
	/// yields USB2. The method returns null rather than an empty array when nothing matched.
	/// </summary>
	public DeviceOnPort[] GetDevicesOnPort(DetectionValidatorList validatorList)
	{
		m_oLogging.Info("Create list of devices on USB port.");
		// The scan opens devices by index, so it is refused while this port holds one.
		if (IsOpen)
			throw new CommunicationException("ERR_GET_DEVICE_PORTS|" + m_sPortDescription);

		UsbIo oUsb = new UsbIo();
		ASCIIEncoding ascii = new ASCIIEncoding();
		Array devicePathNames = USB.GetDevices();
		m_oLogging.Info("GetDevices returned: " + devicePathNames.ToString() + " with length: " + devicePathNames.Length);
		DeviceOnPort[] oDevicesOnPort = new DeviceOnPort[devicePathNames.Length];

		int iCount = 0;
		// m_Ports is rebuilt from the same enumeration, so each returned m_sPort name is one that
		// Open parses back to this index.
		m_nNumberOfDevices = devicePathNames.Length;
		m_Ports = new string[m_nNumberOfDevices];
		for (int port = 0; port < devicePathNames.Length; port++)
		{
			m_Ports[port] = "USB" + port;
			string sReturn = devicePathNames.GetValue(port).ToString();
			m_oLogging.Info("Device Path Name of device : " + port + " is: " +  sReturn);

			try
			{
				if (oUsb.OpenDevice((uint)port, false) == true)
				{
					m_oLogging.Info("Usb Device opened");
					if (oUsb.InUse()==false)
					{
						m_oLogging.Info("Usb Device not in use; read USB descriptors");
						oUsb.ReadDescriptors();

						foreach (IDetectionValidator validator in validatorList)
						{
							m_oLogging.Info("Check if device on USB is valid for the specified system.");
							m_oLogging.Info("Compare: " + oUsb.InstrumentName + ", and: " + oUsb.Alias);

							if (validator.IsDeviceIDValid(oUsb.InstrumentName, oUsb.Alias) == true)
							{
								DeviceOnPort hDevice = new DeviceOnPort();
								hDevice.m_sPortType = PortType;
								hDevice.m_sPort = m_Ports[port];
								hDevice.m_sPortParams = "vendorID=" + oUsb.VendorID + " productID=" + oUsb.ProductID;
								hDevice.m_aInstrumentReturn = ascii.GetBytes(sReturn);
								hDevice.m_sInstrumentName = oUsb.InstrumentName;
								hDevice.m_sInstrumentAlias = oUsb.Alias;
								hDevice.m_sInstrumentSerial = oUsb.SerialNumber;
                                // use instrumenttype from descriptors (used by Genesis/Evol firmware)
                                hDevice.m_sInstrumentType = oUsb.InstrumentType;
		  
								// the string contains now "STACKERCONFIG=YES|NO"
								// the instrumenttype becomes now added by this "STACKER" label
								string[] sa =oUsb.BuiltInStacker.Split('=');
								// The comparison ignores case, so "yes" also counts. A string
								// without '=' gives a single part and leaves the type unchanged.
								// Example: type X with STACKERCONFIG=YES becomes X|STACKER.
								if (sa.Length>1)
									if (sa[1].Equals("YES",System.StringComparison.OrdinalIgnoreCase))
										hDevice.m_sInstrumentType=hDevice.m_sInstrumentType+"|STACKER";
		  
								hDevice.m_sBuiltInStacker = new string[] { oUsb.BuiltInStacker };

								// The validator fills the driver name and driver parameter in
								// place through ref.
								validator.GetDriverInfo(ref hDevice.m_sDriver, ref hDevice.m_sDriverParam);
								oDevicesOnPort[iCount++] = hDevice;
								string sDebug = String.Format("Append device name={0} alias={1} on port={2}; driver={3}", hDevice.m_sInstrumentName, hDevice.m_sInstrumentAlias, hDevice.m_sPort, hDevice.m_sDriver);
								m_oLogging.Info(sDebug);
								// Leaves the validator loop only; the port loop continues with the
								// next index.
								break;
							}
							else
							{
								m_oLogging.Info("Device NOT valid");
							}
						}
					}
					else
					{
						m_oLogging.Info("Usb Device IN USE");
					}
				}
				else
				{
					m_oLogging.Info("Usb Device NOT opened");
				}
			}
			finally
			{
				m_oLogging.Info("Close USB device called.");
                // The finally runs for every index, including those that failed to open or threw
                // while reading descriptors.
                if (oUsb.InUse() == false)
                    oUsb.Dispose();
			}
		} 

		// Compacts the array to the number of matches. With three paths and matches at indexes 0
		// and 2, a two-element array holds those two in that order.
		if (iCount == 0)
    		oDevicesOnPort = null;
       	else if (iCount < devicePathNames.Length)
		{
			DeviceOnPort[] oDevicesOnPort_Filtered = new DeviceOnPort[iCount];

			for (int i = 0; i < iCount; i ++)
			{
				oDevicesOnPort_Filtered[i] = oDevicesOnPort[i];
			}
			oDevicesOnPort = oDevicesOnPort_Filtered;
		}
		return oDevicesOnPort;
	}
	
	/// <summary>
	/// Same scan without validators. The first index that opens and is not in use is returned with
	/// its descriptor data and no driver info. The break after it ends the port loop, so the result
	/// holds at most one device, or is null.
	/// </summary>
	public DeviceOnPort[] GetDevicesOnPort()
	{
		m_oLogging.Info("Create list of devices on USB port.");
		if (IsOpen)
			throw new CommunicationException("ERR_GET_DEVICE_PORTS|" + m_sPortDescription);

		UsbIo oUsb = new UsbIo();
		ASCIIEncoding ascii = new ASCIIEncoding();
		Array devicePathNames = USB.GetDevices();
		m_oLogging.Info("GetDevices returned: " + devicePathNames.ToString() + " with length: " + devicePathNames.Length);
		DeviceOnPort[] oDevicesOnPort = new DeviceOnPort[devicePathNames.Length];

		int iCount = 0;
		m_nNumberOfDevices = devicePathNames.Length;
		m_Ports = new string[m_nNumberOfDevices];
		for (int port = 0; port < devicePathNames.Length; port++)
		{
			m_Ports[port] = "USB" + port;
			string sReturn = devicePathNames.GetValue(port).ToString();
			m_oLogging.Info("Device Path Name of device : " + port + " is: " +  sReturn);

			try
			{
				if (oUsb.OpenDevice((uint)port, false) == true)
				{
					m_oLogging.Info("Usb Device opened");
					if (oUsb.InUse() == false)
					{
						m_oLogging.Info("Usb Device not in use; read USB descriptors");
						oUsb.ReadDescriptors();
						
						m_oLogging.Info("Check if device on USB is valid for the specified system.");
						m_oLogging.Info("Compare: " + oUsb.InstrumentName + ", and: " + oUsb.Alias);

						DeviceOnPort hDevice = new DeviceOnPort();
						hDevice.m_sPortType = PortType;
						hDevice.m_sPort = m_Ports[port];
						hDevice.m_sPortParams = "vendorID=" + oUsb.VendorID + " productID=" + oUsb.ProductID;
						hDevice.m_aInstrumentReturn = ascii.GetBytes(sReturn);
						hDevice.m_sInstrumentName = oUsb.InstrumentName;
						hDevice.m_sInstrumentAlias = oUsb.Alias;
						hDevice.m_sInstrumentSerial = oUsb.SerialNumber;
                        // use instrumenttype from descriptors (used by Genesis/Evol firmware)
                        hDevice.m_sInstrumentType = oUsb.InstrumentType;
		  
						// the string contains now "STACKERCONFIG=YES|NO"
						// the instrumenttype becomes now added by this "STACKER" label
						string[] sa =oUsb.BuiltInStacker.Split('=');
						if (sa.Length>1)
							if (sa[1].Equals("YES",System.StringComparison.OrdinalIgnoreCase))
								hDevice.m_sInstrumentType=hDevice.m_sInstrumentType+"|STACKER";

						hDevice.m_sBuiltInStacker = new string[] {oUsb.BuiltInStacker};
		  
						oDevicesOnPort[iCount++] = hDevice;
						string sDebug = String.Format("Append device name={0} alias={1} on port={2}; driver={3}", hDevice.m_sInstrumentName, hDevice.m_sInstrumentAlias, hDevice.m_sPort, hDevice.m_sDriver);
						m_oLogging.Info(sDebug);
						// Ends the port loop itself, not an inner loop as in the validator
						// overload.
						break;
					}
					else
					{
						m_oLogging.Info("Usb Device IN USE");
					}
				}
				else
				{
					m_oLogging.Info("Usb Device NOT opened");
				}
			}
			finally
			{
				m_oLogging.Info("Close USB device called.");
                if (oUsb.InUse() == false)
            		oUsb.Dispose();
			}
		} 

		if (iCount == 0)
    		oDevicesOnPort = null;
       	else if (iCount < devicePathNames.Length)
		{
			DeviceOnPort[] oDevicesOnPort_Filtered = new DeviceOnPort[iCount];

			for (int i = 0; i < iCount; i ++)
			{
				oDevicesOnPort_Filtered[i] = oDevicesOnPort[i];
			}
			oDevicesOnPort = oDevicesOnPort_Filtered;
		}

		return oDevicesOnPort;
	}

	#endregion
	
	#region Port Buffer Access

	/// <summary>
	/// Retrieve a device path name from Windows Management by specifing the index of this device.
	/// This index opf device is cutted the device guid and look for attached devices with specified guid.
	/// The index starts with zero. 
	/// </summary>
	/// <param name="portNumber">device index for device with the same guid</param>
	/// <returns>retrieved devicePathName by windows management</returns>
	static string GetDevice(int portNumber)
	{
		// Returns the SetupAPI interface path for one enumeration index of the GUID_DEVICECLASS
		// class. It returns an empty string when the class set cannot be built, the index is past
		// the end, or the detail call fails. Open stores the result as USBDescription.
		CommunicationLogging log = new CommunicationLogging("USB");
		log.Info("GetDevice(" + portNumber + ") called.");

		Guid guidDeviceClass = new Guid(GUID_DEVICECLASS);
		
		// Get the device info for the specified Class GUID.
		IntPtr deviceInfoSet = Garlario.At.Win32.Files.SetupDiGetClassDevs(
			ref guidDeviceClass, IntPtr.Zero, 
			IntPtr.Zero,
			Garlario.At.Win32.Files.DIGCF_PRESENT | Garlario.At.Win32.Files.DIGCF_DEVICEINTERFACE
			);

		if (deviceInfoSet == IntPtr.Zero)
		{
			return "";
		}

		// Get the device interface for the specified port
		var interfaceData = new Garlario.At.Win32.Files.SP_DEVICE_INTERFACE_DATA(GUID_DEVICECLASS);
		// Failures other than ERROR_NO_MORE_ITEMS do not return here; the detail call that follows
		// decides the result.
		if (Garlario.At.Win32.Files.SetupDiEnumDeviceInterfaces(
		deviceInfoSet, 
		IntPtr.Zero,
			ref guidDeviceClass, 
		(uint) portNumber,
			ref interfaceData) == false)
		{
			if (Garlario.At.Win32.Files.GetLastError()== Garlario.At.Win32.Files.ERROR_NO_MORE_ITEMS)
			{
				return "";
			}
		}

		// Get buffersize for device information
		uint deviceInformationSetRequiredSize = 0;
		// The first detail call passes no buffer and only obtains the required size, which the
		// second call then receives as its buffer size.
		bool worked = Garlario.At.Win32.Files.SetupDiGetDeviceInterfaceDetail1(
		deviceInfoSet, 
		ref interfaceData,
				IntPtr.Zero,        // MyDeviceDetailData
				0,                  // DetailData buffer size
				out deviceInformationSetRequiredSize, // returned buffer size
				IntPtr.Zero);

        // Request and Allocate a structure containing device information

        // It's documented that the first UInt32, cbsize, must be set to 5 on XP. But it
        // works on all versions without setting cbsize when allocating via Marshal.AllocHGlobal().

        Garlario.At.Win32.Files.SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData = 
	new Garlario.At.Win32.Files.SP_DEVICE_INTERFACE_DETAIL_DATA();
		deviceInterfaceDetailData.cbSize = 5;
        // Use always the max size
	deviceInterfaceDetailData.DevicePath = new string('\0', 4096);

		// Get Device Path with supplied buffer
		worked = Garlario.At.Win32.Files.SetupDiGetDeviceInterfaceDetail2(
		deviceInfoSet,
		ref interfaceData,                          // Interface data from SetupDiEnumDeviceInterfaces
				deviceInterfaceDetailData,
		deviceInformationSetRequiredSize,          
                out deviceInformationSetRequiredSize,    // Returned deviceInformationSetRequiredSize buffersize
				IntPtr.Zero);                         // MyDevice DeviceInfoData

		if (worked == false)
		{
			return "";
		}

		// Get the DevicePath from the Detail Data buffer.
		return deviceInterfaceDetailData.DevicePath;
	}

	/// <summary>
	/// This function loops through the device interfaces for the Garlario device class.
	/// It accumulates an array of device path names that can be passed to Windows API function CreateFile().
	/// </summary>
	/// <returns>Array of one or more device path names</returns>
	protected static Array GetDevices()
	{
		// Collects the interface path of every present device in the class, in enumeration order.
		// Position n in the result is the device Open reaches as "USBn". Returns an empty array
		// when the class set cannot be built.
		CommunicationLogging log = new CommunicationLogging("USB");
		log.Info("GetDevices called.");

		Guid guidDeviceClass = new Guid(GUID_DEVICECLASS);
		
		bool success = false;

		// Create an ArrayList to hold the path names of any discovered devices
		ArrayList devicePathNames = new ArrayList(); 

		var mydeviceInterfaceData = new Garlario.At.Win32.Files.SP_DEVICE_INTERFACE_DATA(GUID_DEVICECLASS);
		
		
		// Get the device info for the specified Class GUID.
		IntPtr deviceInfoSet = Garlario.At.Win32.Files.SetupDiGetClassDevs(
		ref guidDeviceClass, IntPtr.Zero,
			IntPtr.Zero,
			Garlario.At.Win32.Files.DIGCF_PRESENT | Garlario.At.Win32.Files.DIGCF_DEVICEINTERFACE
			);
		if (deviceInfoSet == IntPtr.Zero)
		{
			log.Info("GetDevices: deviceList is EMPTY!");
			return devicePathNames.ToArray();
		}
         
		// The member index passed to the enumeration is the number of paths collected so far, so
		// it advances by one per success. With two devices the calls use 0, 1 and then 2; the last
		// fails with ERROR_NO_MORE_ITEMS and ends the loop.
		while (true)
		{
			// Retrieve the enumerated device interfaces
			
			success = Garlario.At.Win32.Files.SetupDiEnumDeviceInterfaces(
				deviceInfoSet, 
				IntPtr.Zero,
				ref guidDeviceClass, 
				(uint) devicePathNames.Count,
				ref mydeviceInterfaceData);
			if (success == false)
			{
				uint res = Garlario.At.Win32.Files.GetLastError();
				// Running out of items is the normal end and is not logged; any other code is
				// traced with its name before the loop stops.
				if (res != Garlario.At.Win32.Files.ERROR_NO_MORE_ITEMS)
				{           
					string s = String.Format("SetupDiEnumDeviceInterfaces returned FALSE because Error={0} : {1}.", res, GetErrorMessage(res));
					System.Diagnostics.Trace.WriteLine(s);
					log.Info("GetDevices: " + s);
				}
				break;
			}
			// Get buffersize for device information
			uint deviceInformationSetRequiredSize = 0;
			success = Garlario.At.Win32.Files.SetupDiGetDeviceInterfaceDetail1(
			deviceInfoSet, 
			ref mydeviceInterfaceData, 
					IntPtr.Zero,        // MyDeviceDetailData
					0,                  // DetailData buffer size
					out deviceInformationSetRequiredSize, // returned buffer size
					IntPtr.Zero);

            // Request and Allocate a structure containing device information
            // It's documented that the first UInt32, cbsize, must be set to 5 on XP. But it
            // works on all versions without setting cbsize when allocating via Marshal.AllocHGlobal().

            Garlario.At.Win32.Files.SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData;
            deviceInterfaceDetailData = new Garlario.At.Win32.Files.SP_DEVICE_INTERFACE_DETAIL_DATA();
			deviceInterfaceDetailData.cbSize = 5;
            // Allocate for every needs the max size.
			deviceInterfaceDetailData.DevicePath = new string('\0', 4096);

			// Get DeviceInterfaceDetail2 with supplied buffer
			success = Garlario.At.Win32.Files.SetupDiGetDeviceInterfaceDetail2(
			deviceInfoSet,
			ref mydeviceInterfaceData,      // Interface data from SetupDiEnumDeviceInterfaces
					deviceInterfaceDetailData,
			deviceInformationSetRequiredSize,          
                    out deviceInformationSetRequiredSize,    // Returned deviceInformationSetRequiredSize buffersize
					IntPtr.Zero);     // MyDevice DeviceInfoData

			// A failed detail call ends the enumeration, so devices after this index are not
			// listed.
			if (success == false)
			{
				log.Info("GetDevices: SetupDiGetDeviceInterfaceDetail2 returned FALSE:");
				break;
			}
            
            devicePathNames.Add(deviceInterfaceDetailData.DevicePath);
				}
		// ArrayList.ToArray returns an object array, so callers read each path through GetValue
		// and ToString.
		return devicePathNames.ToArray();
			}

	/// <summary>
	/// Opens the USB ports of all devices with the Garlario device GUID one after another.
	/// </summary>
	public void Open()
	{
		// Opens USB0, USB1 and so on in turn on this same instance. Each Open first calls Close,
		// so only the last index stays open, and a failure throws and stops the loop.
		Array devicePathNames = USB.GetDevices();
		for (int port = 0; port < devicePathNames.Length; port++)
		{
			string sPortName = "USB" + port;
			Open(sPortName, "");
		}
	}

	/// <summary>
	/// Parses the index from the name and closes any previous connection. Under the instance lock
	/// it then opens and configures the device, opens and binds all three pipes on that index,
	/// applies the timeouts and starts the receive thread. Any exception disposes the instance and
	/// is rethrown wrapped as ERR_CAN_NOT_OPEN_USB_PORT, with the original as the inner exception.
	/// </summary>
	public void Open(string portName, string portParams)
	{
		m_oLogging.Info("Open port=" + portName + "  params=" + portParams);
		System.Diagnostics.Debug.WriteLine("opened object = " + this.GetHashCode());

		m_sPortDescription = "USB 1.1/2.0 Port: " + portName;
		m_sLastPortName = portName;
		m_sLastPortParams = portParams;

		Params oPortParams = new Params(portParams);
		
		try
		{
			// bug while looping over all usb ports 
			// simply use the portnumber like the com ports

			if (portName.Substring(0,3).ToUpper() != "USB")
            {
				// Reached when the first three characters are not "usb" in any case. A name
				// shorter than three characters throws from Substring instead, and both cases end
				// in the catch below.
				throw new CommunicationException("ERR_UNKNOWN_PORT_NAME|" + portName + "|" + m_sPortDescription);
			}
                
			string sPortNumber = portName.Substring(3);
			// "USB2" gives index 2. A non-numeric suffix such as "USBx" makes Convert.ToInt32
			// throw FormatException, which the catch wraps.
			m_nPortNumber = System.Convert.ToInt32(sPortNumber);
			// Btw.: the additonal device guid is senseless; the guid is unique
			// for all devices of the same type => that port identifying is unusable

			Close();

            // Close and StartReading take the same lock on this instance, so opening, closing and
            // starting the state thread do not interleave.
            lock (this)
			{
				if (m_oUsbDevice == null)
				{
					m_oLogging.Info("Create new usbDevice class instance");
					m_oUsbDevice = new UsbIo();
				}
				if (m_oUsbDevice.OpenDevice((uint)m_nPortNumber, false) == true)
				{
					m_oLogging.Info("Opened usbDevice for port=" + m_nPortNumber);
					m_oUsbDevice.ReadDescriptors();

					// Close has just set the detector to null, so here a new one is created and
					// subscribed to removals only.
					if (m_oDeviceDetector==null)
					{
						m_oDeviceDetector= new UsbDeviceDetector();
						m_oDeviceDetector.OnDeviceRemoved += new UsbDeviceDetector.DeviceRemovedHandler(DeviceRemoved);
					}
					// If configuring fails, the device is unconfigured once and configured again.
					// A second failure closes the device and throws ERR_ACCESS_DENIED_ON_PORT.
					bool bOk = m_oUsbDevice.SetConfiguration();
					if (bOk == false)	// new try: if already configured, unconfigure the device 
					{
									  m_oUsbDevice.Unconfigure();
									  bOk = m_oUsbDevice.SetConfiguration();
					}
					if (bOk == true)
					{
						m_oLogging.Info("UsbDevice for port=" + m_nPortNumber + " configured");

						// recreate Pipes after open
						if (m_oUsbReadPipe == null)
						{
							m_oLogging.Info("Create m_oUsbReadPipe class instance");
							m_oUsbReadPipe = new UsbIoPipe();
						}
						if (m_oUsbWritePipe == null)
						{
							m_oLogging.Info("Create m_oUsbWritePipe class instance");
							m_oUsbWritePipe = new UsbIoPipe();
						}
						if (m_oUsbStateChannelPipe==null)
						{
							m_oLogging.Info("Create m_oUsbStateChannelPipe class instance");
							m_oUsbStateChannelPipe = new UsbIoPipe();
						}
                      							
						m_oLogging.Info("Call m_oUsbReadPipe.OpenDevice");
						// Each pipe is a separate handle opened on the same index. Failures to
						// open or bind the read and write pipes are fatal, unlike the state pipe's
						// bind below.
						bOk = m_oUsbReadPipe.OpenDevice((uint)m_nPortNumber, true);
						if (bOk == false)
						{
							throw new CommunicationException("Open read pipe failed|" + sPortNumber + "|" + m_sPortDescription);
						}
						m_oLogging.Info("Call m_oUsbWritePipe.OpenDevice");
						bOk = m_oUsbWritePipe.OpenDevice((uint)m_nPortNumber, true);
						if (bOk == false)
						{
							throw new CommunicationException("Open write pipe failed|" + sPortNumber + "|" + m_sPortDescription);							
                        }
						m_oLogging.Info("Call m_oUsbStateChannelPipe.OpenDevice");
						bOk= m_oUsbStateChannelPipe.OpenDevice((uint)m_nPortNumber,true);
						if (bOk == false)
						{
							throw new CommunicationException("Open state channel pipe failed|" + sPortNumber + "|" + m_sPortDescription);                            
						}
						m_oLogging.Info("Bind m_oUsbReadPipe pipe");
						bOk = m_oUsbReadPipe.BindPipe(m_ReadPipeNumber); 
						if (bOk == false)
						{
							throw new CommunicationException("Bind read pipe failed (" + m_ReadPipeNumber +")|" + sPortNumber + "|" + m_sPortDescription);
						}
						m_oLogging.Info("Bind m_oUsbWritePipe pipe");
						bOk = m_oUsbWritePipe.BindPipe(m_WritePipeNumber); 

						if (bOk == false)
						{
							throw new CommunicationException("Bind write pipe failed (" + m_WritePipeNumber +")|" + sPortNumber + "|" + m_sPortDescription);
						}
						
						m_oLogging.Info("Bind m_oUsbStateChannelPipe pipe");
						// A failed bind of the state endpoint is not fatal. The pipe reference is
						// dropped, SupportsStateChannel turns false, and m_eWatchingStatus is not
						// set to StartPending, while the data pipes carry on.
						bOk = m_oUsbStateChannelPipe.BindPipe(m_StateChannelPipeNumber);
						if (bOk == false)
						{
							m_oLogging.Info("Bind state channel pipe failed (" + m_StateChannelPipeNumber +")|" + sPortNumber + "|" + m_sPortDescription);
							m_oUsbStateChannelPipe=null;
						}
						else
                        {
							m_oUsbStateChannelPipe.ReadTimeout = m_iReadTimeout;
							m_oUsbStateChannelPipe.WriteTimeout = m_iWriteTimeout;
							
							// The state-channel identity is built from descriptor strings with no
							// firmware version. StartPending lets a later StartReading start the
							// state thread.
							m_oDeviceIdent = new DeviceIdent(m_oUsbDevice.SerialNumber);
							m_oDeviceIdent.AliasName = m_oUsbDevice.Alias;
							m_oDeviceIdent.Class = m_oUsbDevice.InstrumentType;
							m_oDeviceIdent.FirmwareVersion = "-";
							m_oDeviceIdent.LongName = m_oUsbDevice.InstrumentName;
							m_oDeviceIdent.ShortName = m_oUsbDevice.InstrumentName;
							
							m_eWatchingStatus = StateOfChannel.StartPending;
					} 
					// end recreate read and write pipe
                        
						m_oUsbReadPipe.ReadTimeout = m_iReadTimeout;
						m_oUsbReadPipe.WriteTimeout = m_iWriteTimeout;
                        m_oUsbWritePipe.ReadTimeout = m_iReadTimeout;
						m_oUsbWritePipe.WriteTimeout = m_iWriteTimeout;

						m_bIsOpen = true;
					}
					else
					{
						m_oLogging.Error("UsbDevice configuration failed.");
						m_oUsbDevice.CloseDevice();
						throw new CommunicationException("ERR_ACCESS_DENIED_ON_PORT|" + sPortNumber + "|" + m_sPortDescription);
					}
				}
				else
				{
					m_oLogging.Error("Opening usbDevice for port=" + m_nPortNumber + " failed; Error:" + Files.GetErrorMessage());
					throw new CommunicationException("ERR_CAN_NOT_OPEN_USB_PORT|" + sPortNumber + "|" + m_sPortDescription + "; Error=" + Files.GetErrorMessage());
				}
                
				m_bIsOpen = true;

				m_oLogging.Info("Create and start USB Port Receive Thread");
                // Looks up the interface path again by index; an empty result leaves
                // USBDescription empty.
                USBDescription = GetDevice(m_nPortNumber);
                m_sPortDescription += "; " + m_oUsbDevice.InstrumentName + "(" + m_oUsbDevice.ProductID + "):" + m_oUsbDevice.SerialNumber;
				// The stop flag is cleared only after Close has run, so the flag Close left set
				// does not end the new thread's loop.
				m_bThreadTerminated = false;
				
				m_oThread = new Thread(new ThreadStart(this.ReceivedThread));
				// The receive thread takes over the caller's UI culture, so text formatted on it
				// uses the same culture as the opening thread.
				m_oThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
				m_oThread.Name="USBPort Receive Thread";
				m_oThread.Priority = ThreadPriority.Normal;
				m_oThread.Start();
			}
		}
		catch (Exception ex)
		{
			m_oLogging.Error("Open port=" + portName + "  params=" + portParams + " failed.");
			// Dispose closes whatever was opened so far and also disposes the connection dialog.
			Dispose();

			throw new CommunicationException("ERR_CAN_NOT_OPEN_USB_PORT|" + portName + "|" + m_sPortDescription, ex);
		}
	}

	/// <summary>
	/// Closes the opened USB port.
	/// </summary>
	public void Close()
	{
		// Can be called on a closed port, because every step checks for null. The order matters.
		// The stop flag is set before the pipes close, so ReadData does not report the broken
		// read. The pipes close before the threads are awaited, so blocked reads return. The
		// device handle closes last. Exceptions during teardown are swallowed.
		if (m_bIsOpen==true)
		{
			m_oLogging.Info("Close USB port");
		}
		else
		{
			m_oLogging.Info("Destroy old USB port devices");
		}
		if (m_oDeviceDetector!=null)
		{
			Debug.WriteLine("Closing device detector: close object = " + this.GetHashCode());
			
			// added overwritten close and 
			// => make sure, that we do not close any later instances generated by the base class
			// for all other method calls the UsbDeviceDetector was set to NULL but this time
			// the USB Port Interface must be managed!
			m_oDeviceDetector.OnDeviceRemoved -= new UsbDeviceDetector.DeviceRemovedHandler(DeviceRemoved);
			// Handlers are detached with new delegate instances; this removes them because
			// delegates with the same target and method compare equal.
			m_oDeviceDetector.OnDeviceDiscovered -= new UsbDeviceDetector.DeviceDiscoveredHandler(DeviceDiscovered);
			m_oDeviceDetector.Dispose();
		}
        m_oDeviceDetector=null;
		m_bThreadTerminated = true;

		lock (this)
		{
			try
			{
				if (m_oUsbReadPipe != null)
				{
					m_oLogging.Debug("Cancel USBRead device");
					try
					{
						Debug.WriteLine("closing read pipe");
						m_oUsbReadPipe.CloseDevice();
					}
					catch (Exception ex)
					{
						Debug.WriteLine("cancel read pipe");
						// If closing a pipe throws, the pipe is cancelled instead.
						m_oUsbReadPipe.CancelDevice();
					}
				}
				if (m_oUsbWritePipe != null)
				{
					m_oLogging.Debug("Cancel USBWrite device");
					try
					{
						Debug.WriteLine("closing write pipe");
						m_oUsbWritePipe.CloseDevice();
					}
					catch (Exception ex)
					{
						Debug.WriteLine("cancel write pipe");
						m_oUsbWritePipe.CancelDevice();
					}
				}

				// Stops the state channel first; the state pipe is closed and its thread joined
				// there.
				StopReading();
				if (m_oThread != null)
				{
					m_oLogging.Debug("Wait for terminating thread ...");
					StopReadingThread();
					m_oLogging.Debug("thread has been terminated");
					m_oThread = null;
				}

				if (m_oUsbWritePipe != null)
				{
					Debug.WriteLine("Dispose on write pipe");
					m_oLogging.Debug("Calling USBWrite CloseDevice function");
					m_oUsbWritePipe.Dispose();
					m_oUsbWritePipe = null;
				}
				if (m_oUsbReadPipe != null)
				{
					Debug.WriteLine("Dispose on read pipe");
					m_oLogging.Debug("Calling USBRead CloseDevice function");
					m_oUsbReadPipe.Dispose();
					m_oUsbReadPipe = null;
				}
                if (m_oUsbStateChannelPipe!=null)
                {
                	Debug.WriteLine("Dispose on interrupt pipe");
					m_oLogging.Debug("Calling state channel CloseDevice function");
					m_oUsbStateChannelPipe.Dispose();
					m_oUsbStateChannelPipe=null;
                }
				
				// The device handle is closed after all pipes, and disposed even when closing
				// throws.
				if (m_oUsbDevice != null)
				{
					Debug.WriteLine("close device");
					m_oLogging.Debug("Calling USB CloseDevice function");
					try
					{
						m_oUsbDevice.CloseDevice();
					}
					catch (Exception ex)
					{
					}
					finally
					{
						m_oUsbDevice.Dispose();
						m_oUsbDevice = null;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		// The setter would also clear the detector's description, but the detector is already null
		// at this point.
		USBDescription = String.Empty;
		m_bIsOpen = false;
	}
	
	/// <summary>
	/// Escalates in steps: a 100 ms join, then Abort plus another join if the thread still runs,
	/// then Interrupt plus a last join. The Abort and Interrupt steps set the field to null when
	/// they do not throw, which skips any later step.
	/// </summary>
	private void StopReadingThread()
	{
		if (m_oThread != null)
		{
			m_oThread.Join(100);
		}
			
		if (m_oThread != null && m_oThread.IsAlive == true)
		{
			try
			{
				m_oThread.Abort();
				m_oThread.Join(100);
				m_oThread = null;
			}
			catch (Exception ex)
			{
			}
		}
		if (m_oThread != null)
		{
			try
			{
				m_oThread.Interrupt();
				m_oThread.Join(100);
				m_oThread = null;
			}
			catch (Exception ex)
			{
			}
		}
	}
	#endregion
		
	#region SerialPort.PortCommon
	/// <summary>
	/// This method is invoked out of the receiver loop thread.
	/// </summary>
	public void ReceivedThread()
	{
		// Body of the receive thread. It calls ReadData until the stop flag is set.
		// PowerManagement.DisableStandbySystem(true) is called before the loop, and its returned
		// value is passed back to the same call afterwards.
		m_oLogging.Info("Receiving Thread Loop running now");
        bool bSuspend= PowerManagement.DisableStandbySystem(true);
		while (m_bThreadTerminated == false)
		{
			ReadData();
		}
        PowerManagement.DisableStandbySystem(bSuspend);
		m_oLogging.Info("Receiving Thread Loop terminates now");
	}

	/// <summary>
	/// Reads the data availalbe on the port and appends them in the
	/// Port read queue.
	/// </summary>
	private bool ReadData()
	{
		// One blocking read of the read pipe; returns true only when data was queued. On success
		// the bytes go to the inherited read queue and ReadDataEvent is signalled, while
		// transaction errors just lead to the next read. Four codes (termination, unbound pipe,
		// device gone, device not present) stop the loop. Any other code aborts and resets the
		// pipe, until the pipe's error count reaches MAX_ERRORCOUNT and the loop stops.
		if (m_bThreadTerminated == true)
		{
			m_oLogging.Info("ReadData => No data read because reading thread terminated");
			return false;
		}
        uint nBytesRead = 0;
        uint nBytesReaded = 0;
		{
			try
			{
				if (m_oLogging.Log.IsDebugEnabled)
				{
					m_oLogging.Debug("ReadData: Wait for incoming data ...");
				}
				// read
				int err = m_oUsbReadPipe.Read(readBuffer, out nBytesRead);
				switch ((uint)err)
				{
					case USBIO_ERR_SUCCESS:
						m_oLogging.Debug("ReadData: Receive data from Usb => count=" + nBytesRead + " bytes");
						// A zero-length success queues nothing, and a count larger than the buffer
						// is dropped rather than queued.
						if ((nBytesRead > 0) && (nBytesRead <= readBuffer.Length))
						{
							m_oCurrentDateTime = DateTime.Now;
							if (m_oLogging.Log.IsDebugEnabled)
							{
								m_oLogging.DebugDump(readBuffer, 0, (int)nBytesRead, BinaryDumpType.Hex, 16);
								m_oLogging.Debug("Write binary data to queue => length=" + nBytesRead + " bytes; Inform clients");
							}
							AppendReadQueue(ref readBuffer, 0, (int)nBytesRead, 0);
							nBytesReaded += nBytesRead;
						}
						break;
					case USBIO_ERR_XACT_ERROR:
						break;
					case USBIO_ERR_TERMINATED:
						m_oLogging.Error("ReadData: Error occured: USBIO_ERR_TERMINATED => m_bThreadTerminated=true");
						m_bThreadTerminated = true;
						break;
					case USBIO_ERR_DEVICE_GONE:
						m_oLogging.Error("ReadData: Error occured: USBIO_ERR_DEVICE_GONE => m_bThreadTerminated=true");
						m_bThreadTerminated = true;
						break;
					case USBIO_ERR_NOT_BOUND:
						m_oLogging.Error("ReadData: Error occured: USBIO_ERR_NOT_BOUND => m_bThreadTerminated=true");
						m_bThreadTerminated = true;
						break;
					case USBIO_ERR_DEVICE_NOT_PRESENT:
						m_oLogging.Error("ReadData: Error occured: USBIO_ERR_DEVICE_NOT_PRESENT => m_bThreadTerminated=true");
						m_bThreadTerminated = true;
						break;
					default:
						// m_iErrorCount is kept by the pipe, so its value decides how many
						// abort-and-reset rounds happen before the loop stops.
						if (m_oUsbReadPipe.m_iErrorCount >= MAX_ERRORCOUNT)
						{
							m_oLogging.Error("ReadData: LastError = " + GetErrorMessage((uint)err));
							m_oLogging.Error("ReadData: Error occured: Max. error count of " + MAX_ERRORCOUNT + " reached. => m_bThreadTerminated=true");
							m_bThreadTerminated = true;
						}
						else
						{
							m_oLogging.Error("ReadData: Error occured: " + GetErrorMessage((uint)err) + " => Abort and Reset USB read pipe");
							// The reset is attempted even when the abort fails; both results are
							// only logged.
							bool bRetVal = m_oUsbReadPipe.AbortPipe();
							if (bRetVal)
							{
								m_oLogging.Error("ReadData: AbortPipe successful");
							}
							else
							{
								m_oLogging.Error("ReadData: AbortPipe failed: LastError = "  + GetErrorMessage(m_oUsbReadPipe.LastError));
							}
							bRetVal = m_oUsbReadPipe.ResetPipe();
							if (bRetVal)
							{
								m_oLogging.Error("ReadData: Reset Pipe successful");
							}
							else
							{
								m_oLogging.Error("ReadData: Reset Pipe failed: LastError = "  + GetErrorMessage(m_oUsbReadPipe.LastError));
							}
						}
						break;
				}
			}
			catch (Exception ex)
			{
				m_oLogging.Error("ReadData: Cannot read from instrument; inform clients");
				// A read broken by Close, which has set the flag already, is not reported.
				if (!m_bThreadTerminated)
				{
					m_bThreadTerminated = true;
					CommunicationException oReadEx = new CommunicationException("ERR_READ_FROM_INSTRUMENT|" + m_sPortDescription, ex);
					foreach (ExceptionListener listener in m_ExceptionListeners)
					{
						listener(this, oReadEx);
					}
				}
			}

			if (nBytesReaded != 0)
			{
				ReadDataEvent.Set();
				// The duration runs from just after the read returned to after ReadDataEvent.Set,
				// covering the debug dump, the queueing and the signal. Above 100 ms a warning is
				// logged.
				m_oTimeSpan = DateTime.Now - m_oCurrentDateTime;
				if (m_oLogging.Log.IsDebugEnabled)
				{
					m_oLogging.Debug("ReadData: Clients informed: Duration (ms) = " + m_oTimeSpan.TotalMilliseconds);
				}
				if (m_oTimeSpan.TotalMilliseconds > 100)
				{
					m_oLogging.Warn("ReadData: Clients informed, but took too long!: Duration (ms) = " + m_oTimeSpan.TotalMilliseconds);
				}
			}
		}
		return nBytesReaded != 0;
	}
		
	/// <summary>
	/// Writes data to the port.
	/// </summary>
	/// <param name="buffer">Data to be written</param>
	/// <param name="offset">Zero-based byte offset in buffer to begin</param>
	/// <param name="count">Number of bytes to write</param>
	/// <returns>Number of bytes written</returns>
	public int Write(byte[] buffer, int offset, int count)
	{
		// Clears queued input, then sends the bytes in one transfer with up to three attempts.
		// After each failed attempt it waits 100 ms, resets the pipe, clears the queue again and
		// waits one more second. Returns count on success and 0 on USBIO_ERR_TERMINATED. Any other
		// final code resets the pipe and throws, and every exception leaves as
		// ERR_WRITE_TO_INSTRUMENT wrapping the cause.
		m_oLogging.Debug("Write binary data length=" + count + " bytes");
		try
		{
			// Clearing first discards input queued before this write, so a following Read sees
			// only data that arrives afterwards.
			ClearReadQueue();

			uint writeBufferSize = (uint)count;
			// The pipe write starts at index 0 of the buffer, so a non-zero offset is handled by
			// copying the segment. With offset 4 and count 10, bytes 4 to 13 become a new 10-byte
			// array.
			if (offset != 0)
			{
				byte[] segment = new byte[count];
				Array.Copy(buffer, offset, segment, 0, count);
				buffer = segment;
			}
			// Worked case: three failures give nRetry 1, 2 and 3 and about 3.3 seconds of waiting,
			// then the loop ends with the last error code.
			uint nRetry = 0;
			m_oLogging.DebugDump(buffer, 0, (int)writeBufferSize, BinaryDumpType.Hex, 16);
			int wResult = 0;
			do
			{
				// A pipe set to null by Close, on entry or between attempts, ends the write with
				// an exception.
				if (m_oUsbWritePipe == null)
					throw new CommunicationException("ERR_WRITE_TO_INSTRUMENT|" + m_sPortDescription);

				wResult = m_oUsbWritePipe.Write(buffer, writeBufferSize);
				if (wResult == USBIO_ERR_SUCCESS)
					break;

				nRetry ++;
				m_oLogging.Error("WriteData: Error=" + GetErrorMessage((uint)wResult) + "Retries=" + nRetry);
					System.Threading.Thread.Sleep(100);
						m_oUsbWritePipe.ResetPipe();
								ClearReadQueue();
									System.Threading.Thread.Sleep(1000);
			}	while (m_oUsbWritePipe != null && nRetry < 3);

			switch ((uint)wResult)
			{
				case USBIO_ERR_SUCCESS:
						m_oLogging.Debug("Write was sucessfull.");
						return (int)writeBufferSize;
				// The stop flag is also set, which ends the receive loop, and the write reports 0
				// bytes instead of throwing.
				case USBIO_ERR_TERMINATED:
						m_oLogging.Error("Write: UsbIo.USBIO_ERR_TERMINATED: bThreadTerminated=true");
										m_bThreadTerminated = true;
										return 0;
				default:
						m_oLogging.Info("ReadData: UsbIo."+"default: Reset USB write pipe");
						m_oUsbWritePipe.ResetPipe();
						m_oLogging.Error("WriteData: LastError=" + GetErrorMessage((uint)wResult));
						break;
			} // switch
			
			// The handler below catches this and wraps it again, so callers see
			// ERR_WRITE_TO_INSTRUMENT with ERR_INSTRUMENT_NOT_RESPONDING as the inner exception.
			throw new CommunicationException("ERR_INSTRUMENT_NOT_RESPONDING|" + m_sPortDescription);
		}
		catch( Exception ex )
		{
			throw new CommunicationException("ERR_WRITE_TO_INSTRUMENT|" + m_sPortDescription, ex);
		}
	}

	/// <summary>
	/// Reads data from the port queue.
	/// </summary>
	/// <param name="buffer">Data buffer to contain read data</param>
	/// <param name="offset">Zero-based byte offset in buffer to begin</param>
	/// <param name="count">Number of bytes to read</param>
	/// <returns>Number of bytes read</returns>
	public int Read(ref byte[] buffer, int offset, int count)
	{
		// Returns bytes the receive thread has queued, through the inherited ReadQueue. It never
		// touches the pipe, and its failures are wrapped as ERR_READ_FROM_QUEUE.
		try
		{
			if (m_oLogging.Log.IsDebugEnabled)
			{
				m_oLogging.Debug("Reading binary data from queue => length=" + count + " bytes");
			}
			return ReadQueue(ref buffer, offset, count);
		}
		catch (Exception ex)
		{
			throw new CommunicationException("ERR_READ_FROM_QUEUE|" + m_sPortDescription, ex);
		}
	}

	/// <summary>
	/// No setup dialog exists for this port; every call throws NotImplementedException.
	/// </summary>
	public DialogResult ShowSetupDialog()
	{
		throw new NotImplementedException("No USB Setup dialog implemented!");
	}
			
	#endregion

	#region IStateChannel

	/// <summary>
	/// Receives the identity and a string array for each state change and each decoded state
	/// message. State changes arrive as {"state", number}, using the StateOfChannel values.
	/// </summary>
	public event ParserDelegate OnParser;

	public DeviceIdent DeviceIdentity
	{
		get { return m_oDeviceIdent; }			
	}

	/// <summary>
	/// Casts the int in m_eWatchingStatus straight to ChannelStatus, so the StateOfChannel numbers
	/// decide what callers see.
	/// </summary>
	public ChannelStatus ChannelState
	{
		get { return (ChannelStatus)m_eWatchingStatus; }
	}

	/// <summary>
	/// Starts the state thread only from StartPending, which Open sets after binding the state pipe
	/// and EndReading restores after a regular stop. In any other state it only reports the current
	/// state. Right after Open, for example, it moves to Watching and reports {"state", "1"}.
	/// </summary>
	public void StartReading()
	{
        m_oLoggingStateChannel.Debug("USBStateChannel: StartReading --> WatchingStatus=" + m_eWatchingStatus);
		lock (this)
		{
			if (m_eWatchingStatus == StateOfChannel.StartPending)
			{
				m_oStateChannelReadingThread = new Thread(new ThreadStart(Reading));
				m_oStateChannelReadingThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
				m_oStateChannelReadingThread.Name="State Channel Receive Thread";
				m_oStateChannelReadingThread.Priority = ThreadPriority.Normal;
				// Watching is set before Start, so the loop condition already holds when the new
				// thread first checks it.
				m_eWatchingStatus = StateOfChannel.Watching;
				m_oStateChannelReadingThread.Start();
				m_oLoggingStateChannel.Debug("USBStateChannel: Thread started");
			}
		}
		string[] states = new string[] {"state", m_eWatchingStatus.ToString()};
		if (OnParser != null)
			OnParser(m_oDeviceIdent, states);
	}

	/// <summary>
	/// Requests a stop, closes the state pipe so a blocked read returns, waits without a timeout
	/// for the state thread, then runs EndReading. From Watching the state becomes StopPending, the
	/// thread's own EndReading sets StartPending, and this call's EndReading reports StartPending
	/// again. After a device-gone code the state stays NotWatching.
	/// </summary>
	public void StopReading()
	{
        m_oLoggingStateChannel.Debug("USBStateChannel: StopReading");
		if (m_eWatchingStatus == StateOfChannel.Watching)
		{
			Interlocked.Exchange(ref m_eWatchingStatus, StateOfChannel.StopPending);
		}
		string[] states = new string[] {"state", m_eWatchingStatus.ToString()};
		if (OnParser != null)
			OnParser(m_oDeviceIdent, states);

		if (m_oUsbStateChannelPipe != null)
		{
			m_oLogging.Debug("Cancel state channel device");
			try
			{
				Debug.WriteLine("closing interrupt pipe");
				m_oUsbStateChannelPipe.CloseDevice();
			}
			catch (Exception ex)
			{
				Debug.WriteLine("closing interrupt pipe");
				m_oUsbStateChannelPipe.CancelDevice();
			}
		}

		if (m_oStateChannelReadingThread != null && m_oStateChannelReadingThread.IsAlive)
		{
			m_oStateChannelReadingThread.Join();
		}

		EndReading();
	}

	private void StopStateChannelReadingThread()
	{
		if (m_oStateChannelReadingThread != null)
		{
			m_oThread.Join(100);
		}

		if (m_oStateChannelReadingThread != null && m_oStateChannelReadingThread.IsAlive == true)
		{
			try
			{
				m_oStateChannelReadingThread.Abort();
				m_oStateChannelReadingThread.Join(100);
				m_oStateChannelReadingThread = null;
			}
			catch(Exception ex)
			{}
		}
		if (m_oStateChannelReadingThread != null)
		{
			try
			{
				m_oStateChannelReadingThread.Interrupt();
				m_oStateChannelReadingThread.Join(100);
				m_oStateChannelReadingThread = null;
			}
			catch(Exception ex)
			{}
		}
	}

	/// <summary>
	/// Body of the state thread. While the state is Watching and the pipe exists, it reads the
	/// state pipe, decodes each message, splits it at tabs and hands the fields to OnParser. The
	/// termination, unbound-pipe and missing-device codes set NotWatching, which ends the loop;
	/// other errors are logged and the read is repeated.
	/// </summary>
	private void Reading()
	{
		m_oLoggingStateChannel.Debug("Reading() --> Begin");
		while (m_eWatchingStatus == StateOfChannel.Watching && m_oUsbStateChannelPipe != null)
		{
			uint bytesReceived;
			m_iUsbStatus = (uint)m_oUsbStateChannelPipe.Read(m_oReadBufferStateChannel, out bytesReceived);

			switch (m_iUsbStatus)
			{
				case USBIO_ERR_SUCCESS:
					// Decode yields an empty string when no complete message was found; it splits
					// into one empty field that is still passed on.
					string status = Decode(m_oReadBufferStateChannel, bytesReceived);
					string[] states = status.Split('\t');

					string trace = "";
					foreach (string s in states)
					{
						trace += s + "; ";
					}
					m_oLoggingStateChannel.Debug("USBStateChannel: ReadData: " + trace);
					if(OnParser != null)
						OnParser(m_oDeviceIdent, states);
					m_oReadBufferStateChannel.Initialize();
					break;
				case USBIO_ERR_TERMINATED:
					m_oLoggingStateChannel.Error("Reading: Error occured: USBIO_ERR_TERMINATED => m_bThreadTerminated=true");
					Interlocked.Exchange(ref m_eWatchingStatus, StateOfChannel.NotWatching);
					break;
				case USBIO_ERR_DEVICE_GONE:
					m_oLoggingStateChannel.Error("Reading: Error occured: USBIO_ERR_DEVICE_GONE => m_bThreadTerminated=true");
					Interlocked.Exchange(ref m_eWatchingStatus, StateOfChannel.NotWatching);
					break;
				case USBIO_ERR_NOT_BOUND:
					m_oLoggingStateChannel.Error("Reading: Error occured: USBIO_ERR_NOT_BOUND => m_bThreadTerminated=true");
					Interlocked.Exchange(ref m_eWatchingStatus, StateOfChannel.NotWatching);
					break;
				case USBIO_ERR_DEVICE_NOT_PRESENT:
					m_oLoggingStateChannel.Error("Reading: Error occured: USBIO_ERR_DEVICE_NOT_PRESENT => m_bThreadTerminated=true");
					Interlocked.Exchange(ref m_eWatchingStatus, StateOfChannel.NotWatching);
					break;
				default:
					m_oLoggingStateChannel.Info("Reading failed: " + GetErrorMessage(m_iUsbStatus));
					m_oReadBufferStateChannel.Initialize();
					break;
			}
		}
		EndReading();
		m_oLoggingStateChannel.Debug("Reading() --> End; Status=" + m_eWatchingStatus);
	}

	/// <summary>
	/// Converts a byte array to a null-terminating ascii string.
	/// </summary>
	/// <param name="m_ReadBuf">A byte array.</param>
	/// <param name="bytesReceived">Number of received bytes.</param>
	/// <returns>A null-terminating ascii string.</returns>
	private string Decode(byte[] m_ReadBuf, uint bytesReceived)
	{
		string decodedString = string.Empty;
		m_oDecoder.StreamBytesStart();
		// Feeds the received bytes to the decoder one at a time and stops at the first completed
		// message. The message is then taken as the first StreamBytesLength bytes from the start
		// of the buffer. If no message completes within bytesReceived, the result stays empty.
		for(uint index = 0; index < bytesReceived; index++)
		{
			if(m_oDecoder.StreamStringByte((byte)m_ReadBuf.GetValue(index)) == DecodingStreamState.ExtensionCompleted)
			{
				byte[] bytes = new byte[m_oDecoder.StreamBytesLength];
				Array.Copy(m_ReadBuf, bytes, m_oDecoder.StreamBytesLength);
				decodedString = m_oDecoder.GetString(bytes);
				break;
			}
		}
		return decodedString;
	}

	/// <summary>
	/// Completion callback for an asynchronous ReaderLoop call. It ends that call, which rethrows
	/// any exception it raised, and then runs the common EndReading.
	/// </summary>
	private void EndReading(IAsyncResult ar)
	{
		ReaderLoop reader = (ReaderLoop)ar.AsyncState;
		reader.EndInvoke(ar);
		EndReading();
	}

	/// <summary>
	/// Settles the state once reading ends. NotWatching, set by a terminal pipe code, is kept and
	/// reported. Any other state becomes StartPending, so StartReading can start a new thread, and
	/// is reported too.
	/// </summary>
	private void EndReading()
	{
		switch (m_eWatchingStatus)
		{
			case StateOfChannel.NotWatching:
				m_oLoggingStateChannel.Debug("USBStateChannel: EndReading because Device not present or Pipe not bound.");
				if (OnParser != null)
				{
					string[] states = new string[] {"state", m_eWatchingStatus.ToString()};
					OnParser(m_oDeviceIdent, states);
				}
				break;
			default:
				m_oLoggingStateChannel.Debug("USBStateChannel: regular EndReading.");
				Interlocked.Exchange(ref m_eWatchingStatus, StateOfChannel.StartPending);
				if (OnParser != null)
				{
					string[] states = new string[] {"state", m_eWatchingStatus.ToString()};
					OnParser(m_oDeviceIdent, states);
				}
				break;
		}
		m_oLoggingStateChannel.Debug("USBStateChannel:EndReading --> WatchingStatus=" + m_eWatchingStatus);
	}

	/// <summary>
	/// Transitions: Open sets StartPending, StartReading moves it to Watching, StopReading to
	/// StopPending, EndReading back to StartPending, and terminal pipe codes to NotWatching.
	/// </summary>
	private class StateOfChannel
	{
		public const int NotWatching = 0;
		public const int StartPending = 3;
		public const int Watching = 1;
		public const int StopPending = 2;
	}

	#endregion
		
	#region Delegates
	/// <summary>
	/// Handler types for RemoveDevice and NewDeviceFound; each receives the port that raised the
	/// event.
	/// </summary>
	public delegate void RemoveDeviceHandler(USB port);
	public delegate void NewDeviceFoundHandler(USB port);
	/// <summary>
	/// Signature of the asynchronous reader whose call EndReading(IAsyncResult) completes.
	/// </summary>
	private delegate void ReaderLoop();

	#endregion 
	
	#region USB definitions
    #region Constants
    /// <summary>
    /// Class GUID used by GetDevice and GetDevices for every enumeration, in a form the Guid
    /// constructor parses.
    /// </summary>
    internal const string GUID_DEVICECLASS = "325ddf96-938c-11d3-9e34-0080c82727f4";

	/// <summary>
	/// Status codes tested by the switches in ReadData, Write and Reading. They match entries of
	/// the name table above, so log text and branches agree.
	/// </summary>
	private const uint USBIO_ERR_SUCCESS = 0x00000000;
	private const uint USBIO_ERR_XACT_ERROR = 0xE0000011;
	private const uint USBIO_ERR_NOT_BOUND = 0xE0001009;
	private const uint USBIO_ERR_DEVICE_NOT_PRESENT = 0xE000100A;
	private const uint USBIO_ERR_DEVICE_GONE = 0xE0007000;
	private const uint USBIO_ERR_TERMINATED = 0xF0000001;
	#endregion

	/// <summary>
	/// Splits a device interface path into vendor, product, instrument name and trailing GUID at
	/// its '#' and '&amp;' separators.
	/// </summary>
	internal struct USB_INITSTRING
	{
		internal string vendorId;
		internal string productId;
		internal string instrumentName;
		internal string guid;
		
		/// <summary>
		/// Worked example on prefix#vid_abcd&amp;pid_0012#NAME#{guid}. After the first '#', the
		/// text up to '&amp;', minus its first four characters, gives vendorId ABCD. The text up to
		/// the next '#' gives productId 0012 the same way. The next field gives instrumentName
		/// NAME, and the rest becomes guid. A path missing the '&amp;' or a later '#' makes
		/// Substring throw ArgumentOutOfRangeException.
		/// </summary>
		internal USB_INITSTRING(string devicePathName)
		{
			string part = devicePathName;
			int stop = part.IndexOf('#');
			part = part.Substring(stop + 1);
			stop = part.IndexOf('&');
			vendorId = part.Substring(4, stop - 4).ToUpper();
			part = part.Substring(stop + 1);
			stop = part.IndexOf('#');
			productId = part.Substring(4, stop - 4).ToUpper();
			part = part.Substring(stop + 1);
			stop = part.IndexOf('#');
			instrumentName = part.Substring(0, stop);
			guid = part.Substring(stop + 1);
		}
	}
	#endregion
}
}
