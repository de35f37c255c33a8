using System;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using Garlario.At.Communication.Common;
using Garlario.At.Win32;
using Garlario.At.Common;

namespace Garlario.At.Communication.Port
{
    public class IPPort : PortCommon, IPortCom, IPort, IPortDeviceDetection
    {
        byte[] readBuffer = new byte[1024];
        Thread m_oThread = null;
        TcpClient m_TcpClient = null;
        NetworkStream m_NetworkStream = null;
        bool m_bThreadTerminated = false;
        CommunicationLogging m_oLogging = new CommunicationLogging("IP");

        public IPPort()
        {
            m_sPortType = "IP";
            m_sPortDescription = "TCP/IP Port";
        }
        #region IPortCom implementation
        public void Open(string portName, string portParams)
        {
            Close();
            if (m_oThread != null && m_oThread != Thread.CurrentThread)
                m_oThread.Join();

            if (m_TcpClient != null)
            {
                if (m_TcpClient.Connected)
                    m_TcpClient.Close();
            }

            string[] parts = portParams.Split('@');   // remote address @ commmand   split off "commmand" part

            string[] addrParts = parts[0].Split(':'); // IP:port 

            // IPAddress.Parse accepts only a literal address, not a host name. A missing ":port"
            // part makes addrParts[1] throw.
            IPEndPoint remoteIP = new IPEndPoint(IPAddress.Parse(addrParts[0]), int.Parse(addrParts[1]));  // "192.168.10.23:10001"

            m_TcpClient = new TcpClient();
            m_TcpClient.Connect(remoteIP);
            if (m_TcpClient.Connected)
            {
                m_NetworkStream = m_TcpClient.GetStream();

                m_bThreadTerminated = false;
                m_oThread = new Thread(new ThreadStart(ReceivedThread));
                // Copies the caller's UI culture so that messages raised on the receive thread use
                // the same language as the opening thread.
                m_oThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                m_oThread.Name = "IPPort Receive Thread";
                m_oThread.Priority = ThreadPriority.Normal;
                // A background thread does not keep the process alive at exit if Close was never
                // called.
                m_oThread.IsBackground = true;
                m_oThread.Start();

                m_bIsOpen = true;
            }
            else
            {
                DeviceRemoved();
            }
        }

        public void Close()
        {
            if (!m_bIsOpen)
                return;

            m_oLogging.Info("Close IP port");

            lock (this)
            {
                m_bIsOpen = false;
                // The flag is set before the stream is closed. Closing the stream breaks the Read
                // that is blocking in the receive thread, and the loop then sees the flag and
                // ends.
                m_bThreadTerminated = true;

                m_NetworkStream.Close();
                m_NetworkStream = null;

                m_TcpClient.Close();
                m_TcpClient = null;
            }
        }

        /// <summary>
        /// Returns 0 when the port is closed. Otherwise it returns data already queued by the
        /// receive thread; it never reads the socket directly.
        /// </summary>
        public int Read(ref byte[] buffer, int offset, int count)
        {
            if (!IsOpen)
                return 0;
            try
            {
                if (m_oLogging.Log.IsDebugEnabled)
                {
                    m_oLogging.Debug("Reading binary data from queue => length=" + count + " bytes");
                }
                return this.ReadQueue(ref buffer, offset, count);
            }
            catch (Exception ex)
            {
                throw new CommunicationException("ERR_READ_FROM_QUEUE|" + m_sPortDescription, ex);
            }
        }

        /// <summary>
        /// Returns the number of bytes written: count on success, or 0 if the port is closed, the
        /// stream cannot write, or an IOException occurs.
        /// </summary>
        public int Write(byte[] buffer, int offset, int count)
        {
            if (!IsOpen)
                return 0;
            try
            {
                if (m_NetworkStream.CanWrite)
                    m_NetworkStream.Write(buffer, offset, count);
                else
                    count = 0;
            }
            catch (IOException)
            {
                count = 0;
            }
            return count;
        }

        public DialogResult ShowSetupDialog()
        {
            return DialogResult.Cancel;
        }
        #endregion

        #region IPortDeviceDetection Members

        // Query for the devices connected on this port.
        // NOTE: we use UDP broadcast so not to stall this thread for 30 seconds like nmap does!
        // UDP broadcast is fast, because we do not wait for the replies as such.

        public DeviceOnPort[] GetDevicesOnPort(DetectionValidatorList validatorList)
        {
            UdpClient udpClient = new UdpClient();
            udpClient.EnableBroadcast = true;

            // Prepare the broadcast "FIND_DEVICES" message. Look for all replies comming back from all subnets for timeout seconds.
            // The address comes from the setting IPPortDetectionAddress (the limited broadcast address
            // 255.255.255.255 reaches the local subnet); without the setting only this machine is asked.
            string sBroadcastAddress = System.Configuration.ConfigurationManager.AppSettings["IPPortDetectionAddress"]
                                       ?? IPAddress.Loopback.ToString();
            // Every device listens on UDP port 8000.
            IPEndPoint endPointBroadCast = new IPEndPoint(IPAddress.Parse(sBroadcastAddress), 8000);

            if (endPointBroadCast == null)
                return null;

            List<DeviceOnPort> lstDevices = new List<DeviceOnPort>();
            string sFindDevices = "FIND_DEVICES";
            try
            {
                udpClient.Send(Encoding.ASCII.GetBytes(sFindDevices), Encoding.ASCII.GetBytes(sFindDevices).Length, endPointBroadCast);
            }
            catch (Exception)
            {
                return null;
            }
            // The budget counts idle time only. It drops by 100 ms for each empty poll, so 10
            // empty polls end the search. While replies keep arriving, the window keeps getting
            // longer.
            int lwTimeOut = 1000;
            for (; ; )
            {
                if (udpClient.Available > 0)
                {
                    IPEndPoint endPointReply = null;
                    byte[] buffer = udpClient.Receive(ref endPointReply);
                    string data = Encoding.ASCII.GetString(buffer);   // IPDevice|CanonTie=true|hidAge=30000|ix=3|ip=192.168.1.5|sn=1541003386|name=Connect|type=Connect|dll=Infinite50.dll|fwv=0.01|stype=...|hidx=0|port=1
                    string sender = endPointReply.Address.ToString();

                    // Datagrams without the "IPDevice|" prefix are dropped and do not use up the
                    // idle budget.
                    if (!data.StartsWith("IPDevice|"))
                        continue;

                    string[] parts = data.Split('|');
                    string sInstrumentDriver = "";
                    string sPortTypeOrigin = "";
                    // Each validator that accepts the reply adds its own entry, so one reply can
                    // produce several devices.
                    foreach (IDetectionValidator validator in validatorList)
                    {
                        validator.GetDriverInfo(ref sInstrumentDriver, ref sPortTypeOrigin);
                        DeviceOnPort currDevice = new DeviceOnPort();
                        // The name and alias values are null when the reply does not contain those
                        // keys.
                        if(!validator.IsDeviceIDValid (getParam(data,"name"), getParam(data, "alias")))
                            continue;

                        currDevice.m_sDriver = sInstrumentDriver;
                        currDevice.m_sPortType = "IP";
                        currDevice.m_sPort = "IP";
                        currDevice.m_aInstrumentReturn = null;
                        currDevice.m_sInstrumentAlias = getParam(data, "alias");
                        currDevice.m_sInstrumentSerial = getParam(data, "sn");
                        currDevice.m_sInstrumentName = getParam(data, "name");
                        currDevice.m_sInstrumentType = getParam(data, "type");  
                        currDevice.m_sPortParams = sender + ":" + getParam(data, "port");    // used in instrument.Open( .) i.e "192.168.10.33:10001"
                        // Fields from index 5 onward are appended as "@field". Open ignores them,
                        // but they keep the identity string distinct per reply. For example,
                        // "...|a|b" becomes "addr:port@a@b".
                        for (int j = 5; j < parts.Length; j++)
                        {
                            currDevice.m_sPortParams += "@" + parts[j];
                        }
                        lstDevices.Add(currDevice);  // WARNING: We do NOT check for clones at this point; This is done later in MultiPortEnumerator !!
                    }
                }
                else
                {
                    Thread.Sleep(100);
                    lwTimeOut -= 100;
                }

                if (lwTimeOut <= 0)
                    break;
            }

            return lstDevices.ToArray();
        }

        // Send back param "value" from list "key1=value1|key2=value2|key3=value3" for parm "key"
        private string getParam(string sRcv, string key)
        {
            string[] parts = sRcv.Split('|');
            foreach (string part in parts)
            {
                if (part.StartsWith(key + "="))
                {
                    return part.Substring(key.Length + 1);
                }
            }
            return null;
        }
        #endregion

        #region private methods
        void ReceivedThread()
        {
            m_oLogging.Info("Receiving Thread Loop running now");

            // Standby is blocked while the connection is being received, and the previous setting
            // is restored when the loop exits.
            bool bOldPowerSettings = PowerManagement.DisableStandbySystem(true);

            while (!m_bThreadTerminated)
            {
                // A false result means that zero bytes came back, which NetworkStream returns when
                // the remote side closes, or that the read threw. Either case is reported as a
                // lost connection.
                if (!ReadData())
                {
                    if (!m_bThreadTerminated)
                        DeviceRemoved();
                    break;
                }
            }

            PowerManagement.DisableStandbySystem(bOldPowerSettings);

            m_oLogging.Info("Receiving Thread Loop terminates now");
        }

        void DeviceRemoved()
        {
            DeviceRemovedException ex = new DeviceRemovedException(string.Format("Device {0} removed.\nConnection will be released.", m_sPortDescription));

            // Listeners whose target is a Control are invoked on that control's UI thread.
            // InvalidOperationException, thrown for example when the control has no window handle,
            // is ignored so that the remaining listeners are still notified.
            foreach (ExceptionListener meth in m_ExceptionListeners)
            {
                Control c;
                try
                {
                    c = meth.Target as Control;
                    // invoke the meth using the thread from the form.
                    if (c != null && c.InvokeRequired == true)
                        c.Invoke(meth, new object[] { this, ex });
                    else
                        meth(this, ex);
                }
                catch (System.InvalidOperationException)
                {
                }
            }
            // The description is cleared only after all listeners have received a message that
            // contains it.
            m_sPortDescription = string.Empty;
        }

        bool ReadData()
        {
            if (m_bThreadTerminated)
            {
                m_oLogging.Info("ReadData => No data read because reading thread terminated");
                return false;
            }

            uint dwRead = 0;
            uint dwCount = 0;
            try
            {
                if (m_oLogging.Log.IsDebugEnabled)
                {
                    m_oLogging.Debug("ReadData: Wait for incoming data ...");
                }
                if (m_NetworkStream.CanRead)
                    dwRead = (uint)m_NetworkStream.Read(readBuffer, 0, readBuffer.Length);
            }
            catch (System.IO.IOException)
            {
                // Connection was closed by instrument.
                // This is normal, e.g. when no connection to the instrument
            }
            catch (Exception)
            {
                m_oLogging.Error("ReadData: Cannot read from instrument; throw CommunicationException");
            }

            if (dwRead != 0)
            {
	            DateTime dtStart = DateTime.Now;
                if (m_oLogging.Log.IsDebugEnabled)
                {
                    m_oLogging.Debug("ReadData: Inform clients about new data");
                }
                // Only the dwRead bytes just received are queued. The rest of readBuffer holds
                // stale data and is reused on the next read.
                AppendReadQueue(ref readBuffer, 0, (int)dwRead, 0);
                dwCount += dwRead;
                ReadDataEvent.Set();

                // optimum read timeout depends on the speed of the interface.
                // for IR for example, the supported speeds are typically only 9600, 38k4 and 115k2
                // for USB it's at least 6Mbit/s. Wireless LAN's bandwidth is up to several 10 Mbit/s

                // read the expected amount of data: if we have less read time outs may occur.
                // Frame size at 38k4 bps: 10 bit/byte -> 3.84 byte / ms

                // a 45 minute module scan sends about 3 MByte uncompressed
                // 225 minute module scan sends about 15 MByte uncompressed
                // let's assume it compresses down to a factor 10:  1.5 MByte  or  $10k4 data  
                // WLAN saturates at about 100Mbit/s -> typically it will never transmit more than 10 MBit/s
                // an 800k log file will take about 704 seconds @ Bluetooth 9600 Baud -> fastest COM speed transmits 960 bytes/sec

                TimeSpan lDuration = DateTime.Now - dtStart;
                if (m_oLogging.Log.IsDebugEnabled)
                {
                    m_oLogging.Debug("ReadData: Clients informed: Duration (ms) = " + lDuration.TotalMilliseconds);
                }
                // Signalling clients is expected to take under 100 ms. Anything longer is logged
                // as a warning because it delays the next socket read.
                if (lDuration.TotalMilliseconds > 100) {
                    m_oLogging.Warn("ReadData: Clients informed, but took too long!: Duration (ms) = " + lDuration.TotalMilliseconds);
                }
            }
            return (dwCount != 0);
        }
        #endregion

        /// <summary>
        /// Returns a fresh instance, opened with the port name and parameters.
        /// </summary>
        public override IPortCom CreatePort(string portName, string portParams)
        {
            IPPort portI = new IPPort();
            portI.Open(portName, portParams);
            return portI;
        }

        public override IPortDeviceDetection GetPortDeviceDetection()
        {
            return this;
        }
    }
}
