/*
 * Lets the program talk to devices over RS232 serial ports. Open builds a SerialPort from a
 * "key=value" parameter string. The DataReceived handler moves incoming bytes into the base class
 * read queue, Read takes bytes from that queue, and Write sends straight to the device.
 * PingDevicesOnPort scans every port name found at construction with one thread per port: each
 * thread tries the stored parameter sets in order, sends each ping item's bytes, waits, and hands
 * any answer to that item's validators. The first accepted answer on a port becomes a DeviceOnPort
 * in a list shared by all threads, and the scan state is set before the threads start and cleared
 * after they all end.
 */
using System;
using System.Collections.Generic;

using System.IO.Ports;

using Garlario.At.Common;
using Garlario.At.Communication.Common;
using System.Threading;
using System.Windows.Forms;

namespace Garlario.At.Communication.Port
{
    public class RS232 : PortCommon, IPortCom, IPort, IPortPingDetection, IDisposable
    {
        #region Member variables

        /// <summary>
        /// The port used by Open, Read, Write and ReceivedEvent; it is null after Close, and the
        /// scan threads never use it.
        /// </summary>
        private SerialPort m_oDevice;
        private Garlario.At.Common.CommunicationLogging m_oLogging = new Garlario.At.Common.CommunicationLogging("RS232");

        /// <summary>
        /// Set only while PingDevicesOnPort runs; PingPort returns at once if it is null.
        /// </summary>
        private PingDetectionItemList m_oPingItemList;
        /// <summary>
        /// Results of a scan, added by the PingPort threads under a lock on the list itself.
        /// </summary>
        private List<DeviceOnPort> m_oDeviceList = new List<DeviceOnPort>();

        #endregion Member variables

        public RS232()
        {
            m_sPortType = "Serial";
            m_sPortDescription = "RS232 Serial Port";
            m_bDevicesOnPortDetection = false;

            try
            {
                // The port list is read once here, so a later scan does not see ports that appear
                // after construction.
                m_Ports = SerialPort.GetPortNames();
            }
            catch (Exception ex)
            {
                m_oLogging.Error("GetPortNames catched an exception: " + ex.Message);
            }
            m_oLogging.Debug(m_Ports.ToString());

            // Order matters: PingPort tries these sets first to last and stops at the first that
            // gets a validated answer. Open reads only the baud, parity and bits keys, so stopbits
            // is not applied.
            m_Params = new string[3];
            m_Params[0] = "baud=9600 parity=none bits=8 stopbits=1";
            m_Params[1] = "baud=2400 parity=even bits=7 stopbits=1";
            m_Params[2] = "baud=38400 parity=none bits=8 stopbits=1";
        }

        ~RS232()
        {
        }

        /// <summary>
        /// Closes only m_oDevice; the per-port devices opened during a scan are closed by their own
        /// threads.
        /// </summary>
        public void Dispose()
        {
            this.Close();
        }

        #region Properties

        public SerialPort Device
        {
            get { return m_oDevice; }
        }

        #endregion Properties

        #region Overriden Functions

        /// <summary>
        /// Opens a new instance rather than this one, so the object used for detection and the
        /// opened port are separate objects.
        /// </summary>
        public override IPortCom CreatePort(string portName, string portParams)
        {
            RS232 port = new RS232();
            port.Open(portName, portParams);
            return port;
        }

        public override IPortDeviceDetection GetPortDeviceDetection()
        {
            return null;
        }

        public override IPortPingDetection GetPortPingDetection()
        {
            // The ping scan runs on this instance's fields, and its finally block also closes this
            // instance's m_oDevice.
            return this;
        }

        #region IPortPingDetection Members

        public DeviceOnPort[] PingDevicesOnPort(PingDetectionItemList pingList)
        {
            DeviceOnPort[] retval = null;

            m_oDeviceList.Clear();
            m_oPingItemList = pingList;

            List<Thread> threadList = new List<Thread>();

            try
            {
                //Every com port gets its own detection thread!
                //Otherwise com ports, which do not answer very fast, block the detection process.
                foreach (string portName in m_Ports)
                {
                    // Each thread runs PingPort with its port name as the start parameter.
                    Thread thread = new Thread(PingPort);
                    thread.Name = "Port Scaning Thread: " + portName;
                    // Copies the caller's UI culture so any localized text produced on the scan
                    // thread matches the caller.
                    thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    thread.Start(portName);

                    threadList.Add(thread);
                }

                // Loops until no scan thread is alive, pumping Windows Forms messages on each pass
                // so a calling UI thread keeps handling its messages, and yielding with Sleep(0).
                bool bAlive = true;
                while (bAlive)
                {
                    bAlive = false;
                    foreach (Thread thread in threadList)
                    {
                        bAlive = bAlive || thread.IsAlive;
                    }

                    Application.DoEvents();
                    Thread.Sleep(0);
                }

                // retval stays null when nothing was found or an exception occurred, so callers
                // get null, never an empty array.
                if (m_oDeviceList.Count > 0)
                {
                    retval = m_oDeviceList.ToArray();
                }
            } 
            catch (Exception ex)
            {
                m_oLogging.Error("PingDevicesOnPort Write / Read OUTER (PingDetectionItemList pingList) catched and continued");
                m_oLogging.Error(ex.Message);
                m_oLogging.Error(ex.StackTrace);
                m_oLogging.Error(ex.Data.ToString());
            }
            finally
            {
                // The list is cleared only after ToArray has copied it, so the returned array
                // keeps its entries.
                Close();

                m_oDeviceList.Clear();
                m_oPingItemList = null;
            }

            return retval;
        }

        private void PingPort(object oPort)
        {
            if ((oPort == null) || (m_Params == null) || (m_oPingItemList == null))
                return;

            try
            {
                string sPort = oPort.ToString();

                bool bFoundDevice = false;

                // Example: on COM1, 9600 8N1 is tried first; if no validator accepts any answer,
                // the port is reopened at 2400 7E1, then at 38400 8N1.
                foreach (string sPortParams in m_Params)
                {
                    if (bFoundDevice)
                        break;

                    if (!string.IsNullOrEmpty(sPortParams))
                    {
                        SerialPort oDevice = null;

                        // Opens into a local variable, so each thread owns its own SerialPort and
                        // does not touch m_oDevice.
                        if (Open(sPort, sPortParams, ref oDevice))
                        {
                            foreach (PingDetectionItem oPingItem in m_oPingItemList)
                            {
                                if (oPingItem == null)
                                    continue;

                                TimeoutTicker oTicky = new TimeoutTicker();
                                byte[] pbAnswer;
                                try
                                {
                                    //Write
									oDevice.Write(oPingItem.PingSymbole.bytes, 0, oPingItem.PingSymbole.bytes.Length); //Write command to COM Port
									// Waits the ping item's timeout so the device can answer; only
									// bytes that have arrived by then are read.
									System.Threading.Thread.Sleep(oPingItem.PingSymbole.Timeout);
									
                                    //Read
                                    int iBytes = oDevice.BytesToRead;
                                    if (iBytes <= 0) //(<=0) because sometimes you got -1 in iBytes - which leads to an NotSupportedException (from byte[])
                                        continue;

                                    pbAnswer = new byte[iBytes];
                                    oDevice.Read(pbAnswer, 0, iBytes);
                                    // An answer whose first byte is zero counts as no answer, and
                                    // the next ping item is tried.
                                    if (pbAnswer[0] == 0)
									    continue;
                                }
                                catch (Exception ex)
                                {
                                    m_oLogging.Error("PingDevicesOnPort (PingDetectionItemList pingList) catched and contiued");
                                    m_oLogging.Error(ex.Message);
                                    continue;
                                }

                                // The first validator that accepts the answer decides the device
                                // name, alias and driver; the remaining validators are not asked.
                                foreach (IPingDetectionValidator oValidator in oPingItem.Validators)
                                {
                                    string sDeviceName = "";
                                    string sDeviceAlias = "";
                                    if (oValidator.IsPingAnswerValid(pbAnswer, ref sDeviceName, ref sDeviceAlias))
                                    {
                                        DeviceOnPort oDevicePort = new DeviceOnPort();
                                        oDevicePort.m_sPortType = base.PortType;
                                        oDevicePort.m_sPort = sPort;
                                        oDevicePort.m_sPortParams = sPortParams;
                                        oDevicePort.m_aInstrumentReturn = pbAnswer;
                                        oDevicePort.m_sInstrumentName = sDeviceName;
                                        oDevicePort.m_sInstrumentAlias = sDeviceAlias;
                                        oDevicePort.m_sInstrumentSerial = "";
                                        // The driver name and its parameter come from the
                                        // accepting validator, not from the port.
                                        oValidator.GetDriverInfo(ref oDevicePort.m_sDriver, ref oDevicePort.m_sDriverParam);

                                        lock (m_oDeviceList)
                                        {
                                            m_oDeviceList.Add(oDevicePort);
                                        }

                                        bFoundDevice = true;
                                        break;
                                    }
                                }

                                if (bFoundDevice)
                                    break;
                            }
                            // The port is closed after all ping items for this parameter set,
                            // before the next set reopens it.
                            Close(oDevice);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #endregion Overriden functions

        #region Port Functions and Event Handling

        #region Port Functions

        public void Open(string portName, string portParams)
        {
            // m_bIsOpen reflects whether the private Open succeeded, and ReceivedEvent is then
            // subscribed to the new device.
            m_bIsOpen = Open(portName, portParams, ref m_oDevice);
            m_oDevice.DataReceived += new SerialDataReceivedEventHandler(ReceivedEvent);
        }

        private bool Open(string portName, string portParams, ref SerialPort oDevice)
        {
            bool retval = false;

            // Example: "parity=even" is upper-cased to "EVEN" and maps to Parity.Even; a missing
            // or unknown value falls through to Parity.None.
            Params DeviceParams = new Params(portParams);

            Parity parity;
            
            switch(DeviceParams.GetValue("parity").ToUpper())
            {
                case "EVEN": 
                    parity = Parity.Even;
                    break;
                case "ODD":
                    parity = Parity.Odd;
                    break;
                case "MARK":
                    parity = Parity.Mark;
                    break;
                default:
                    parity = Parity.None;
                    break;
            }

            // Closes any device the reference held before it is replaced.
            Close(oDevice);

            try
            {
                oDevice = new SerialPort();

                oDevice.PortName = portName;
                // "9600" converts to 9600; a value that is not a number throws, and the catch
                // below turns that into a false result.
                oDevice.BaudRate = Convert.ToInt32(DeviceParams.GetValue("baud"));
                oDevice.DataBits = Convert.ToInt32(DeviceParams.GetValue("bits"));
                oDevice.Parity = parity;
                // DataReceived fires as soon as a single byte has arrived. Mono implements neither
                // this setter nor DiscardNull's (both throw), so both are skipped there.
                if (Type.GetType("Mono.Runtime") == null)
                    oDevice.ReceivedBytesThreshold = 1;
                // The read and write timeouts come from the base class fields.
                oDevice.WriteTimeout = m_iWriteTimeout;
                oDevice.ReadTimeout = m_iReadTimeout;
                oDevice.Handshake = Handshake.None;
                if (Type.GetType("Mono.Runtime") == null)
                    oDevice.DiscardNull = false;
                // Asserts the DTR line while the port is open.
                oDevice.DtrEnable = true;

                oDevice.Open();
                // The result is whatever IsOpen reports after Open returns without throwing.
                retval = oDevice.IsOpen;
            }
            catch (Exception ex)
            {
                // On failure the port is disposed, but the ref variable still refers to that
                // disposed object.
                if (oDevice != null)
                    oDevice.Dispose();

                retval = false;
                m_oLogging.Error("Open catched with: " + ex.Message);
            }

            return retval;
        }

        /// <summary>
        /// Calling this again finds m_oDevice null, so Close(SerialPort) does nothing with a
        /// device.
        /// </summary>
        public void Close()
        {
            Close(m_oDevice);
            m_oDevice = null;
            m_bIsOpen = false;
        }

        private void Close(SerialPort oDevice)
        {
            if (oDevice != null)
            {
                oDevice.Close();
                oDevice.Dispose();
            }
        }

        #endregion Port Functions

        #region Port Event Handling
        /// <summary>
        /// Runs on the SerialPort event thread. All pending bytes are moved into the base read
        /// queue, and ReadDataEvent is set so a waiting reader wakes up. A failure is reported to
        /// the exception listeners, not thrown.
        /// </summary>
        private void ReceivedEvent(Object sender, SerialDataReceivedEventArgs e)
        {            
            byte[] Data = null;
            int bytesToRead = -1;
            try
            {
                // Takes a snapshot of the byte count; only that many bytes are read and queued in
                // this call.
                bytesToRead = m_oDevice.BytesToRead;
                Data = new byte[bytesToRead];
                
                m_oDevice.Read(Data, 0, bytesToRead);
                try
                {
                    // A queue failure thrown here is caught by the outer catch, so listeners
                    // receive it wrapped again as ERR_READ_FROM_DEVICE.
                    base.AppendReadQueue(ref Data, 0, bytesToRead, 0);
                    base.ReadDataEvent.Set();
                }
                catch (Exception ex)
                {
                    m_oLogging.Error("ReceivedEvent catched with: " + ex.Message);
                    throw new CommunicationException("ERR_READ_FROM_QUEUE|" + m_sPortDescription, ex);
                }
            }
            catch (Exception ex)
            {
                m_oLogging.Error("ReceivedEvent catched OUTER with: " + ex.Message);
                // Nothing above this event thread catches, so the error goes to the port's
                // exception listeners, as the USB read thread does.
                CommunicationException oReadEx = new CommunicationException("ERR_READ_FROM_DEVICE|" + m_sPortDescription, ex);
                foreach (ExceptionListener listener in m_ExceptionListeners)
                {
                    listener(this, oReadEx);
                }
            }
            finally
            {
                Data = null;
            }
        }
        #endregion Port Event Handling

        #region Port R/W Function

        /// <summary>
        /// Returns count once the device write finishes; any failure is logged and rethrown as a
        /// CommunicationException coded ERR_WRITE_TO_DEVICE followed by the port description.
        /// </summary>
        public int Write(byte[] buffer, int offset, int count)
        {
            try
            {
                m_oDevice.Write(buffer, offset, count);
                return count;
            }
            catch (Exception ex)
            {
                m_oLogging.Error("Write catched with: " + ex.Message);
                throw new CommunicationException("ERR_WRITE_TO_DEVICE|" + m_sPortDescription, ex);
            }
        }

        /// <summary>
        /// Never touches the device: it serves bytes that ReceivedEvent has already placed in the
        /// base queue, returning the count that ReadQueue reports.
        /// </summary>
        public int Read(ref byte[] buffer, int offset, int count)
        {
            try
            {
                return base.ReadQueue(ref buffer, offset, count);
            }
            catch (Exception ex)
            {
                m_oLogging.Error("Read catched with " + ex.Message);
                throw new CommunicationException("ERR_READ_FROM_QUEUE|" + m_sPortDescription, ex);
            }
        }

        /// <summary>
        /// String writes are not supported here; callers must use the byte array overload.
        /// </summary>
        public void Write(string s)
        {
            throw new NotImplementedException("No write(string) function implemented in RS232 classes!");
        }
        #endregion Port R/W Function

        #endregion Port Function and Event Handling

        #region DeviceDetectionDialog
        /// <summary>
        /// No setup dialog exists for this port type, so calling this always throws.
        /// </summary>
        public DialogResult ShowSetupDialog()
        {
            throw new NotImplementedException("No RS232 Setup dialog implemented");
        }
        #endregion DeviceDetectionDialog
    }
}
