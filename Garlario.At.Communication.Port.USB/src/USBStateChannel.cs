/*
 * Exposes each present USB instrument that answers on its status endpoint as an IStateChannel that
 * reports text messages through OnParser. GetChannels creates one channel per enumerated device
 * interface index. The constructor identifies the device, configures it if needed and binds a
 * pipe, which leaves the channel StartPending. StartReading runs Reading on a pool thread until
 * the status leaves Watching, and EndReading then either re-arms the channel or tears it down.
 * Promote and Demote close the pipe, re-check that the same serial number sits behind the port and
 * restart reading. All status changes are also sent through OnParser as a "state" message.
 */
namespace Garlario.At.Communication.Port
{
    using System;
    using System.Collections.Generic;
    using Garlario.At.Common;
    using Garlario.At.Common.Data;
    using Garlario.At.Communication;
    using Garlario.At.Win32;

    public class USBStateChannel : IStateChannel, System.IDisposable
    {
        /// <summary>
        /// Applied to the pipe as its ReadTimeout, so each blocking Read returns regularly and the
        /// reader loop can see a changed m_Status.
        /// </summary>
        private const int m_iReadTimeout = 100;
        /// <summary>
        /// Endpoint bound in OpenPipeOnMyPort; BindPipe logs this value as the "Interrupt" pipe.
        /// </summary>
        private const byte m_PipeByte = 0x83;
        private const int m_iReadBuffersize = 1024;
        private static CommunicationLogging m_oLogging =
            new CommunicationLogging("StateChannel");

        /// <summary>
        /// Result code of the most recent pipe Read, written under thisLock and evaluated in
        /// Reading's switch.
        /// </summary>
        private uint m_iUsbStatus;
        private IDecoding m_oDecoder;
        /// <summary>
        /// Guards m_oPipe, so CloseMyPipe cannot dispose the pipe while Reading is inside a Read.
        /// </summary>
        private object thisLock = new object();
        private UsbIoPipe m_oPipe;
        private USB m_oUsbPort = null;
        /// <summary>
        /// Set only when GetIdent had to configure the device itself, so that CloseMyPipe can
        /// unconfigure and release it later.
        /// </summary>
        private UsbIo m_oUsbIo = null;
        private byte[] m_ReadBuf;
        /// <summary>
        /// Kept as an int so Interlocked.Exchange can update it; it is cast to ChannelStatus by
        /// ChannelState and sent as text, so Watching is reported as "1".
        /// </summary>
        private int m_Status = StateOfChannel.NotWatching;
        private Garlario.At.Communication.DeviceIdent m_oDevice;
        private uint m_iPortNumber;
        private bool m_bIsDisposed = false;

        #region Events
        
        public event ParserDelegate OnParser;

        #endregion

        #region Properties

        public Garlario.At.Communication.DeviceIdent DeviceIdentity
        {
            get { return m_oDevice; }
        }

        public ChannelStatus ChannelState
        {
            get { return (ChannelStatus)m_Status; }
        }

        #endregion

        /// <summary>
        /// Normal cycle: StartPending after a bind, Watching while the reader runs, StopPending on
        /// request, then StartPending again or NotWatching after the read errors handled in
        /// Reading.
        /// </summary>
        private class StateOfChannel
        {
            public const int NotWatching = 0;
            public const int StartPending = 3;
            public const int Watching = 1;
            public const int StopPending = 2;
        }

        private delegate void ReaderLoop();

        /// <summary>
        /// On failure the method returns early with DeviceIdentity null and no decoder or buffer,
        /// and GetChannels discards such instances.
        /// </summary>
        private USBStateChannel(uint iPortNumber)
        {
            m_iPortNumber = iPortNumber;

            lock (thisLock)
            {
                m_oDevice = TryGetChannel(iPortNumber);
            }

            if (m_oDevice == null)
                return;

            m_oLogging.ShowAscii = true;

            m_oDecoder = new RDNetDecoding();
            m_ReadBuf = new byte[m_iReadBuffersize];


            m_oLogging.Debug("USBStateChannel: instantiating for " + this.DeviceIdentity);
        }

        /// <summary>
        /// Returns an empty array when the device list cannot be obtained or no channel could be
        /// opened.
        /// </summary>
        public static IStateChannel[] GetChannels()
        {
            List<USBStateChannel> oChannels = new List<USBStateChannel>();

            System.Guid classGuid = new System.Guid("325ddf96-938c-11d3-9e34-0080c82727f4");
            System.IntPtr deviceList = Files.SetupDiGetClassDevs(ref classGuid, System.IntPtr.Zero, System.IntPtr.Zero, Files.DIGCF_DEVICEINTERFACE | Files.DIGCF_PRESENT);

            if (deviceList == System.IntPtr.Zero)
            {
                m_oLogging.Info("USBStateChannel.GetChannels: deviceList is EMPTY!");
                return oChannels.ToArray();
            }
            
            Files.SP_DEVICE_INTERFACE_DATA strtInterfaceData = new Files.SP_DEVICE_INTERFACE_DATA("325ddf96-938c-11d3-9e34-0080c82727f4");
            uint m = 0;

            // Interface index m counts up from 0 until enumeration fails, and the same index is
            // used as the port number for every device open.
            while (Files.SetupDiEnumDeviceInterfaces(deviceList, System.IntPtr.Zero, ref classGuid, m, ref strtInterfaceData))
            {
               USBStateChannel oChannel = new USBStateChannel(m);

               if (oChannel.DeviceIdentity != null)
               {
                   oChannels.Add(oChannel);
               }

               // The interface data is rebuilt before each enumeration call.
               strtInterfaceData = new Files.SP_DEVICE_INTERFACE_DATA("325ddf96-938c-11d3-9e34-0080c82727f4");
               m++;
            }

            return oChannels.ToArray();
        }

        /// <summary>
        /// Both checks must pass: the device must be identifiable and its status endpoint bindable,
        /// and success leaves the pipe open and the state StartPending.
        /// </summary>
        private Garlario.At.Communication.DeviceIdent TryGetChannel(uint oPortNumber)
        {
            Garlario.At.Communication.DeviceIdent oDevice = GetIdent(oPortNumber);

            if (oDevice == null)
            {
                m_oLogging.Error("USBStateChannel: Something wrong with my Port.");
                return null;
            }

            m_oLogging.Debug("USBStateChannel: Configuration ok.");

            // test the pipes
            if (!OpenPipeOnMyPort(new UsbIoPipe()))
            {
                m_oLogging.Debug("USBStateChannel: Couldn't open pipe on my port.");
                // Releases anything GetIdent configured, so a rejected port does not stay
                // configured.
                CloseMyPipe();
                return null;
            }
            
            m_oLogging.Debug("USBStateChannel: Found Channel " + oDevice.ToString());
            return oDevice;
        }

        public void StartReading()
        {
            m_oLogging.Debug("USBStateChannel: StartReading.");

            // Only a channel whose pipe is bound and idle (StartPending) starts a reader, so a
            // second call while Watching does not start a second loop.
            lock(this)
            {
                //avoid start if state is not StartPending
                if (m_Status == StateOfChannel.StartPending)
                {
                    ReaderLoop readDelegate = new ReaderLoop(Reading);
                    // EndReading receives the delegate as AsyncState so it can call EndInvoke on
                    // it.
                    readDelegate.BeginInvoke(new System.AsyncCallback(EndReading), readDelegate);
                    m_Status = StateOfChannel.Watching; // == ChannelState.Watching
                }
            }

            // The state is reported whether or not a reader was started, so listeners always learn
            // the current status.
            string[] sMessage = new string[] { "state", m_Status.ToString() };
            this.OnParser(this.m_oDevice, sMessage);
        }

        public void StopReading()
        {
            m_oLogging.Debug("USBStateChannel: StopReading");
            // Only requests the stop; the loop in Reading notices StopPending after its current
            // Read returns, and EndReading then moves the state back to StartPending.
            if (m_Status == StateOfChannel.Watching)
            {
                System.Threading.Interlocked.Exchange(ref m_Status, StateOfChannel.StopPending);
            }

            string[] sMessage = new string[] { "state", m_Status.ToString() };
            this.OnParser(this.m_oDevice, sMessage);
        }

        /// <summary>
        /// A second call does nothing because of m_bIsDisposed.
        /// </summary>
        public void Dispose()
        {
            if (!m_bIsDisposed)
            {
                m_oLogging.Debug("USBStateChannel: Dispose");

                CloseMyPipe();
                m_oDevice = null;
                GC.SuppressFinalize(this);
                m_bIsDisposed = true;
            }
        }

        #region operation mode

        /// <summary>
        /// Releases the status pipe, opens the USB port for the same index and resumes reading only
        /// if the serial number behind it is unchanged; if the port does not open, nothing is
        /// restarted or reported.
        /// </summary>
        public void Promote()
        {
            // close my Pipe but save data about port/device
            CloseMyPipe();

            m_oLogging.Debug("USBStateChannel: Opening USB");

            //Open Pipe on servant port
            if (m_oUsbPort == null)
            {
                m_oUsbPort = new USB();
            }

            string sPortinfo = "USB" + m_iPortNumber.ToString();
            m_oUsbPort.Open(sPortinfo, "");
            // The identity check and restart happen only when the port opened.
            if (m_oUsbPort.IsOpen)
            {
                // open pipe
                Garlario.At.Communication.DeviceIdent oServantDevice;

                // verify that the new port is attached to the right device
                oServantDevice = TryGetChannel(m_iPortNumber);
                // Compared by serial number (DeviceIdent's != operator); TryGetChannel builds a new
                // DeviceIdent object.
                if (oServantDevice == null || oServantDevice != m_oDevice)
                {
                    // don't work with this device
                    m_oLogging.Error("USBStateChannel: Can't find my device behind my port.");
                    return;
                }
                else
                {
                    m_oLogging.Debug("USBStateChannel: StartReadig with new pipe.");
                    StartReading();
                }
            }
        }

        /// <summary>
        /// Releases the pipe together with any open USB port, then rebinds the status pipe on the
        /// same index and restarts reading if the same device answers.
        /// </summary>
        public void Demote()
        {
            // close my Pipe but save data about port/device
            CloseMyPipe();

            Garlario.At.Communication.DeviceIdent oMasterDevice = TryGetChannel(m_iPortNumber);
            if (oMasterDevice == null || oMasterDevice != m_oDevice)
            {
                // don't work with this device
                m_oLogging.Error("USBStateChannel: Can't find my device behind my port.");
                return;
            }
            else
            {
                m_oLogging.Debug("USBStateChannel: StartReading with new pipe.");
                StartReading();
            }
        }
        #endregion
        /// <summary>
        /// Builds the device identity from the USB descriptors, using the serial number as the
        /// identity key and the instrument name for both LongName and ShortName.
        /// </summary>
        private Garlario.At.Communication.DeviceIdent GetIdent(uint iPortNumber)
        {
            //Open device
            UsbIo oUsb = new UsbIo();
            
            //Initialize IO port
            if (!oUsb.OpenDevice(iPortNumber, false))
            {
                m_oLogging.Info("Usb Device NOT opened");
                oUsb.Dispose();
                return null;
            }
            
            oUsb.ReadDescriptors();
            Garlario.At.Communication.DeviceIdent oNewDevice = new Garlario.At.Communication.DeviceIdent(oUsb.SerialNumber);
            oNewDevice.AliasName = oUsb.Alias;
            oNewDevice.Class = oUsb.InstrumentType;
            oNewDevice.FirmwareVersion = "-";
            oNewDevice.LongName = oUsb.InstrumentName;
            oNewDevice.ShortName = oUsb.InstrumentName;
            // An in-use device is identified but left unconfigured, and m_oUsbIo stays null, so
            // closing this channel will not unconfigure it.
            if (oUsb.InUse())
            {
                m_oLogging.Debug("Usb Device IN USE - configuration not set again.");
                // that's okay, carry on 
                m_oUsbIo = null;
                return oNewDevice;
            }
           
            m_oLogging.Info("Usb Device not in use");
            
            //Configure the device to be used with this application
            if (oUsb.SetConfiguration())
            {
                m_oLogging.Debug("UsbDevice configuration successful.");
                // for HID device the unconfigure needs to be invoked 
                // > store for close of device
                m_oUsbIo = oUsb;
                return oNewDevice;
            }
            
            m_oLogging.Error("UsbDevice configuration failed - Close USB device.");
            oUsb.CloseDevice();
            oUsb.Dispose();
            return null;
        }

        /// <summary>
        /// On any failure m_oPipe ends up null while m_Status is left unchanged; the caller keeps
        /// ownership of the failed pipe object.
        /// </summary>
        private bool OpenPipeOnMyPort(UsbIoPipe oPipe)
        {
            if (!oPipe.OpenDevice(m_iPortNumber, true))
            {
                m_oLogging.Info("USBStateChannel: OpenDevice failed.");
                m_oPipe = null;
                return false;
            }

            m_oLogging.Debug("USBStateChannel: Bind pipe");
            if (!oPipe.BindPipe(m_PipeByte))
            {
                m_oLogging.Info("USBStateChannel: Bind pipe failed.");
                m_oPipe = null;
                return false;
            }

            m_oLogging.Debug("USBStateChannel ready to start.");
            m_oPipe = oPipe;
            // Once the timeout is set, the state moves to StartPending so that StartReading will
            // accept the channel.
            m_oPipe.ReadTimeout = m_iReadTimeout;

            // shift state to ready to start
            System.Threading.Interlocked.Exchange(ref m_Status, StateOfChannel.StartPending);
            return true;
        }

        private void CloseMyPipe()
        {
            m_oLogging.Debug("USBStateChannel: Closing pipe");

            // Sets StopPending first so a running reader loop ends instead of reading from a
            // disposed pipe.
            if (m_Status == StateOfChannel.Watching)
             {
                 StopReading();
             }

            UsbIoPipe oPipe = m_oPipe;
            if (oPipe != null)
            {
                // Pending I/O is cancelled before taking thisLock, because Reading holds that lock
                // for the whole of each Read.
                oPipe.CancelDevice();
                lock (thisLock)
                {
                    oPipe.Dispose();
                    m_oPipe = null;
                }
            }

            if ((m_oUsbPort != null) && m_oUsbPort.IsOpen)
            {
                m_oUsbPort.Close();
                m_oUsbPort = null;
            }

            // Runs only if this channel configured the device in GetIdent.
            if (m_oUsbIo != null)
            {
                bool success = m_oUsbIo.Unconfigure();
                m_oUsbIo.CloseDevice();
                m_oUsbIo.Dispose();
                m_oUsbIo = null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread until the state leaves Watching or the pipe is removed, and
        /// then EndReading runs as the completion callback.
        /// </summary>
        private void Reading()
        {
            while ((m_Status == StateOfChannel.Watching) && (m_oPipe != null))
            {
                uint iBytes;
                lock (thisLock)
                {
                    // Checked again under the lock, because CloseMyPipe may have cleared the pipe
                    // after the loop condition was tested.
                    if (m_oPipe == null)
                        break;
                    m_iUsbStatus = (uint)m_oPipe.Read(m_ReadBuf, out iBytes);
                }

                switch (m_iUsbStatus)
                {
                    case 0:
                        {
                            // convert data into string
                            string[] oMessages = Decode(m_ReadBuf, iBytes).Split('\t');

                            // Example: a decoded "a\tb" gives two messages, logged as "a; b; "; if
                            // no complete frame was found, the parser receives a single empty
                            // string.
                            string debug = "";
                            foreach (string message in oMessages)
                            {
                                debug += String.Concat(message, "; ");

                            }
                            m_oLogging.Debug("USBStateChannel: ReadData: " + debug);

                            OnParser(this.m_oDevice, oMessages);

                            m_ReadBuf.Initialize();
                            // immediatly return to read loop
                            break;
                        }

                    // reset status so that reading can stop
                    case 0xE0001009:
                    // Either code moves the state to NotWatching, which ends the loop and makes
                    // EndReading close the pipe.
                    case 0xE000100A:
                        {
                            System.Threading.Interlocked.Exchange(ref m_Status, StateOfChannel.NotWatching);
                            break;
                        }

                    // Any other non-zero code is logged and reading goes on, so repeated failures
                    // do not stop the loop.
                    default:
                        {
                            m_oLogging.Info("USBStateChannel: ReadData failed: " + USB.GetErrorMessage(m_iUsbStatus));
                            m_ReadBuf.Initialize();
                            break;
                        }
                 
                }
            }
        }

        /// <summary>
        /// Feeds received bytes to the decoder until it reports a complete frame; only the first
        /// frame is used, and any bytes after it are dropped.
        /// </summary>
        private string Decode(byte[] m_ReadBuf, uint bytesReceived)
        {
            string _isReturnString = string.Empty;

            m_oDecoder.StreamBytesStart();

            for (uint counter = 0; counter < bytesReceived; counter++)
            {
                if (m_oDecoder.StreamStringByte((byte)m_ReadBuf.GetValue(counter)) == DecodingStreamState.EofWithData)
                {
                    // return complete string
                    byte[] oResultBytes = new byte[m_oDecoder.StreamBytesLength];
                    // The first StreamBytesLength bytes of the raw buffer are copied and passed to
                    // GetString.
                    System.Array.Copy(m_ReadBuf, oResultBytes, m_oDecoder.StreamBytesLength);
                    _isReturnString = m_oDecoder.GetString(oResultBytes);
                    break;
                }
            }
            // Stays empty when the received bytes did not complete a frame.
            return _isReturnString;
        }

        private void EndReading(System.IAsyncResult ar)
        {
            // after the read loop has been canceled
            ReaderLoop d = (ReaderLoop)ar.AsyncState;
            // EndInvoke rethrows any exception raised inside Reading on this callback thread.
            d.EndInvoke(ar);

            switch (m_Status)
            {
                // Reached after one of the read codes handled in Reading; the state is reported
                // before the pipe and any configuration are released.
                case StateOfChannel.NotWatching:
                    {
                        m_oLogging.Debug("USBStateChannel: EndReading because Device not present or Pipe not bound.");

                        this.OnParser(this.m_oDevice, new string[] { "state", m_Status.ToString() });

                        // close my Pipe but save data about port/device
                        CloseMyPipe();
                        break;
                    }

                default:
                    {
                        m_oLogging.Debug("USBStateChannel: regular EndReading.");
                        // A stopped reader leaves the bound pipe in place, so StartReading can
                        // start it again without reopening the device.
                        System.Threading.Interlocked.Exchange(ref m_Status, StateOfChannel.StartPending);

                        this.OnParser(this.m_oDevice, new string[]{"state", m_Status.ToString()});
                    
                        // processing can continue
                        break;
                    }

            }

        }
    }
}
