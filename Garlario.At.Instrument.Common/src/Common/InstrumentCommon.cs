using System;
using System.Reflection;
using System.Windows.Forms;

using Garlario.At.Common;
using Garlario.At.Common.Data;
using Garlario.At.Communication.Port;

namespace Garlario.At.Instrument.Common
{
    /// <summary>
    /// Base of every instrument driver: holds the port, frames commands with the RDNet encoding
    /// (one frame per port write, sequence number per command), decodes answers from the port
    /// queue and parses the standard answers (ST, OK/+, busy BY..., ERRnnn, MSGnnn).
    /// The driver validates detected devices by the name of its <see cref="InstrumentDriverAttribute"/>.
    /// </summary>
    public abstract class InstrumentCommon : IInstrumentCom, IPingDetectionValidator
    {
        #region MemberVariables

        /// <summary>
        /// Timeout in ms for answers of commands that do not run long.
        /// </summary>
        protected int m_iDefaultTimeout = 5000;

        protected MessageArrivedDelegate m_oMessageArrived;
        protected DoParkDelegate m_oDoPark;
        protected DoUnparkDelegate m_oDoUnpark;
        protected PlateMoveRequest m_oRequestForPlateMovement;

        protected string m_sInstrumentName;
        protected string m_sInstrumentAlias;
        protected string m_sInstrumentVersion;
        protected string m_sInstrumentSerial;
        protected string[] m_sInstrumentTypes;
        protected FunctionList m_lstFunctionList;
        protected ModuleList m_lstModuleList;

        private readonly object m_oSyncRoot = new object();
        private IPortCom m_oComPort;
        private string m_sArgs = "";
        private byte m_nSequence;
        private ControlMode m_eControlMode = ControlMode.Default;
        private readonly IEncodingSeq m_oEncoder = new RDNetEncodingSeq();
        private readonly IDecodingSeq m_oDecoder = new RDNetDecodingSeq();
        private LoggingCommon m_oLogging;
        private string m_sDriverName;

        #endregion

        #region Constructors

        protected InstrumentCommon()
        {
        }

        /// <param name="sArgs">The driver parameter string (see <see cref="GetDriverInfo"/>).</param>
        protected InstrumentCommon(string sArgs)
        {
            m_sArgs = sArgs ?? "";
        }

        protected InstrumentCommon(string sArgs, IPortCom attachedPort)
            : this(sArgs)
        {
            AttachPort("*", attachedPort);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Every exchange of a command and its answers locks this object.
        /// </summary>
        public object SyncRoot
        {
            get { return m_oSyncRoot; }
        }

        public LoggingCommon Logging
        {
            get
            {
                if (m_oLogging == null)
                {
                    m_oLogging = new InstrumentLogging(GetType().Name);
                }
                return m_oLogging;
            }
        }

        public ControlMode ControlMode
        {
            get { return m_eControlMode; }
            set { m_eControlMode = value; }
        }

        /// <summary>
        /// The name of the driver's <see cref="InstrumentDriverAttribute"/>; it is also the
        /// instrument name the driver accepts on detection.
        /// </summary>
        private string DriverName
        {
            get
            {
                if (m_sDriverName == null)
                {
                    object[] attributes = GetType().Assembly.GetCustomAttributes(typeof(InstrumentDriverAttribute), false);
                    m_sDriverName = attributes.Length == 1 ? ((InstrumentDriverAttribute)attributes[0]).Name : GetType().Name;
                }
                return m_sDriverName;
            }
        }

        #endregion

        #region IInstrument

        public IPortCom ComPort
        {
            get { return m_oComPort; }
        }

        /// <summary>
        /// One port serves all instrument types of this driver.
        /// </summary>
        public IPortCom GetComPort(string sInstrType)
        {
            return m_oComPort;
        }

        public IEncoding GetEncoder()
        {
            return m_oEncoder;
        }

        public IDecoding GetDecoder()
        {
            return m_oDecoder;
        }

        /// <summary>
        /// Options are the "NAME=VALUE" pairs of the driver parameter string, separated by '@'.
        /// An unknown option gives an empty string.
        /// </summary>
        public string GetDriverOptions(string sOption)
        {
            foreach (string sPair in m_sArgs.Split('@'))
            {
                string[] sTag = sPair.Split(new char[] { '=' }, 2);
                if (sTag.Length == 2 && string.Compare(sTag[0], sOption, true) == 0)
                {
                    return sTag[1];
                }
            }
            return "";
        }

        public bool SetDriverOption(string sOptions, string sValue)
        {
            string sResult = "";
            bool bSet = false;
            foreach (string sPair in m_sArgs.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] sTag = sPair.Split(new char[] { '=' }, 2);
                if (sTag.Length == 2 && string.Compare(sTag[0], sOptions, true) == 0)
                {
                    sResult += sTag[0] + "=" + sValue + "@";
                    bSet = true;
                }
                else
                {
                    sResult += sPair + "@";
                }
            }
            if (!bSet)
            {
                sResult += sOptions + "=" + sValue;
            }
            m_sArgs = sResult.TrimEnd('@');
            return true;
        }

        #endregion

        #region IInstrumentCom

        public string InstrumentName
        {
            get { return m_sInstrumentName; }
        }

        public string InstrumentAlias
        {
            get { return m_sInstrumentAlias; }
        }

        public string InstrumentVersion
        {
            get { return m_sInstrumentVersion; }
        }

        public string InstrumentSerialNumber
        {
            get { return m_sInstrumentSerial; }
        }

        public string[] InstrumentTypes
        {
            get { return m_sInstrumentTypes; }
        }

        public MessageArrivedDelegate MessageArrived
        {
            get { return m_oMessageArrived; }
            set { m_oMessageArrived = value; }
        }

        public DoParkDelegate DoPark
        {
            get { return m_oDoPark; }
            set { m_oDoPark = value; }
        }

        public DoUnparkDelegate DoUnpark
        {
            get { return m_oDoUnpark; }
            set { m_oDoUnpark = value; }
        }

        public PlateMoveRequest RequestForPlateMovement
        {
            get { return m_oRequestForPlateMovement; }
            set { m_oRequestForPlateMovement = value; }
        }

        public void AttachPort(string sInstrType, IPortCom attachedPort)
        {
            m_oComPort = attachedPort;
        }

        public void DetachPort(string sInstrType)
        {
            m_oComPort = null;
        }

        /// <summary>
        /// The name command "!", sent as one frame without sequence number.
        /// </summary>
        public PingData PingSymbole
        {
            get
            {
                PingData ping = new PingData();
                ping.bytes = m_oEncoder.GetBytes("!");
                ping.Timeout = 500;
                return ping;
            }
        }

        /// <summary>
        /// The answer is the framed answer to the ping; an answer that is no frame is taken as
        /// plain text.
        /// </summary>
        public bool IsPingAnswerValid(byte[] answer, ref string name, ref string alias)
        {
            string sAnswer;
            try
            {
                sAnswer = m_oDecoder.GetString(answer, 0, answer.Length);
            }
            catch (Exception)
            {
                sAnswer = System.Text.Encoding.ASCII.GetString(answer);
            }
            return IsDeviceIDValid(System.Text.Encoding.ASCII.GetBytes(sAnswer), ref name, ref alias);
        }

        /// <summary>
        /// Takes the identity values of the detected device, so that name, alias, serial number
        /// and type are not asked from the instrument again. Moves nothing.
        /// </summary>
        public virtual void InitInstrument(DeviceOnPort device, InitInstrumentType initType)
        {
            if (!string.IsNullOrEmpty(device.m_sInstrumentName))
            {
                m_sInstrumentName = device.m_sInstrumentName;
            }
            if (!string.IsNullOrEmpty(device.m_sInstrumentAlias))
            {
                m_sInstrumentAlias = device.m_sInstrumentAlias;
            }
            if (!string.IsNullOrEmpty(device.m_sInstrumentSerial))
            {
                m_sInstrumentSerial = device.m_sInstrumentSerial;
            }
            if (!string.IsNullOrEmpty(device.m_sInstrumentType))
            {
                m_sInstrumentTypes = new string[] { device.m_sInstrumentType };
            }
        }

        public virtual void AttachInstrument(DeviceOnPort device, InitInstrumentType initType)
        {
            InitInstrument(device, initType);
        }

        public virtual void DetachInstrument()
        {
            DetachPort("*");
        }

        public void SendPing(IPortCom port)
        {
            PingData ping = PingSymbole;
            port.Write(ping.bytes, 0, ping.bytes.Length);
        }

        public void SendString(string str)
        {
            if (m_oComPort == null)
            {
                throw new InstrumentException("ERR_NO_INSTRUMENT_BECAUSE_NO_PORT");
            }
            byte[] frame = m_oEncoder.GetBytes(str, ++m_nSequence);
            m_oComPort.Write(frame, 0, frame.Length);
        }

        public void SendBinary(byte[] buffer, int offset, int count)
        {
            if (m_oComPort == null)
            {
                throw new InstrumentException("ERR_NO_INSTRUMENT_BECAUSE_NO_PORT");
            }
            byte[] frame = m_oEncoder.GetBytes(buffer, offset, count);
            m_oComPort.Write(frame, 0, frame.Length);
        }

        public bool IsReceivedStringAvailable()
        {
            PortCommon port = (PortCommon)m_oComPort;
            port.ReadFromInstrument();
            m_oDecoder.StreamBytesStart();
            for (int i = 0; i < port.BytesToRead; i++)
            {
                if (m_oDecoder.StreamStringByte(port.PeekQueue(i)) == DecodingStreamState.END_OF_MESSAGE)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Receives one answer; an answer "&lt;n&gt;,BIN:" is followed by n bytes of binary data,
        /// otherwise binaryData is null.
        /// </summary>
        public void ReceiveAnswer(ref string sAnswer, ref byte[] binaryData, int iTimeout)
        {
            sAnswer = ReceiveString(iTimeout);
            binaryData = null;
            if (sAnswer.EndsWith("BIN:"))
            {
                binaryData = new byte[Convert.ToInt32(sAnswer.Split(',')[0])];
                ReceiveBinary(ref binaryData, 0, binaryData.Length, iTimeout);
            }
        }

        /// <summary>
        /// Waits for the next text answer. Messages "MSGnnn: text" of the instrument are passed
        /// to <see cref="MessageArrived"/> and the wait goes on. A timeout of zero or less means
        /// the default timeout.
        /// </summary>
        /// <exception cref="InstrumentException">ERR_RECEIVESTRING_TIMEOUT when no answer arrives in time.</exception>
        public string ReceiveString(int iTimeout)
        {
            do
            {
                string sAnswer = ReceiveFrame(iTimeout);
                if (sAnswer == null)
                {
                    throw new InstrumentException("ERR_RECEIVESTRING_TIMEOUT");
                }
                if (!Message.IsMessageString(sAnswer))
                {
                    return sAnswer;
                }
                if (m_oMessageArrived != null)
                {
                    m_oMessageArrived(this, new MessageEventArgs(0, sAnswer, InstrumentMessageType.Message));
                }
            }
            while (true);
        }

        /// <summary>
        /// Receives count data bytes of one binary block (the block carries
        /// <see cref="IEncoding.SizeOfBinaryOverhead"/> bytes of framing more) into buffer.
        /// </summary>
        public void ReceiveBinary(ref byte[] buffer, int offset, int count, int iTimeout)
        {
            int iFrameLength = count + m_oEncoder.SizeOfBinaryOverhead;
            byte[] frame = new byte[iFrameLength];
            ReceiveRawBinary(ref frame, 0, iFrameLength, iTimeout);

            byte[] data = m_oDecoder.GetBytes(frame, 0, iFrameLength);
            if (data.Length != count)
            {
                throw InstrumentException.ReturnedBinaryDataFormatError("binary block length");
            }
            Array.Copy(data, 0, buffer, offset, count);
        }

        /// <summary>
        /// Receives count bytes as they are on the line.
        /// </summary>
        public void ReceiveRawBinary(ref byte[] buffer, int offset, int count, int iTimeout)
        {
            PortCommon port = (PortCommon)m_oComPort;
            TimeoutTicker oTimeout = new TimeoutTicker(iTimeout > 0 ? iTimeout : m_iDefaultTimeout);
            oTimeout.Start();
            do
            {
                port.ReadFromInstrument();
                if (port.BytesToRead >= count)
                {
                    port.ReadQueue(ref buffer, offset, count);
                    return;
                }
                port.ReadDataEvent.WaitOne(10, false);
            }
            while (!oTimeout.IsTimeout());

            throw new InstrumentException("ERR_RECEIVEBINARY_TIMEOUT");
        }

        /// <summary>
        /// True for a port of the simulator.
        /// </summary>
        public bool IsSimulated()
        {
            return m_oComPort is SimulatorDevice;
        }

        #endregion

        #region IDetectionValidator

        /// <summary>
        /// The driver name is the name of the driver attribute; the parameter is this driver's
        /// parameter string.
        /// </summary>
        public void GetDriverInfo(ref string sDriver, ref string sDriverParam)
        {
            sDriver = DriverName;
            sDriverParam = m_sArgs;
        }

        /// <summary>
        /// The identity is "&lt;name&gt;&lt;separator&gt;&lt;alias&gt;" (separators , . blank / _),
        /// e.g. "SU.Simulation" or "SU/Simulator".
        /// </summary>
        public bool IsDeviceIDValid(byte[] deviceID, ref string name, ref string alias)
        {
            string sID = System.Text.Encoding.ASCII.GetString(deviceID).Trim('\0', ' ', '\r', '\n');
            string[] sParts = sID.Split(new char[] { ',', '.', ' ', '/', '_' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (sParts.Length == 0 || !IsDeviceIDValid(sParts[0], null))
            {
                return false;
            }
            name = sParts[0];
            alias = sParts.Length > 1 ? sParts[1] : "";
            return true;
        }

        public bool IsDeviceIDValid(string name, string alias)
        {
            return name != null && string.Compare(name, DriverName, true) == 0;
        }

        #endregion

        #region Commands and answers

        public string SendCommand(string command)
        {
            return SendCommand(command, m_iDefaultTimeout);
        }

        public string SendCommand(string command, int timeout)
        {
            lock (m_oSyncRoot)
            {
                SendString(command);
                return ReceiveString(timeout);
            }
        }

        /// <summary>
        /// Receives answers until one holds the pattern at a position from iFrom to iTo.
        /// </summary>
        /// <exception cref="TimeoutException">The pattern did not arrive in time.</exception>
        /// <exception cref="InstrumentException">The instrument answered with an error.</exception>
        public void SearchString(string sPattern, int iFrom, int iTo, int iTimeout)
        {
            TimeoutTicker oTimeout = new TimeoutTicker(iTimeout);
            oTimeout.Start();
            do
            {
                string sAnswer = ReceiveFrame((int)Math.Max(oTimeout.RemainingTicks, 1));
                if (sAnswer == null)
                {
                    break;
                }
                Error error;
                if (IsInstrumentFailed(sAnswer, out error))
                {
                    ThrowDeviceException(sPattern, error);
                }
                int iIndex = sAnswer.IndexOf(sPattern);
                if (iIndex >= iFrom && iIndex <= iTo)
                {
                    return;
                }
            }
            while (!oTimeout.IsTimeout());

            throw new TimeoutException(sPattern);
        }

        public void ResetAllPortQueues()
        {
            m_oComPort.ClearReadBuffer();
            m_oComPort.ClearWriteBuffer();
        }

        public bool IsInstrumentFailed(string answer, out Error error)
        {
            error = null;
            if (answer == null || !Error.IsErrorString(answer))
            {
                return false;
            }
            error = new Error(answer);
            return true;
        }

        public void ThrowDeviceException(string cmd, Error error)
        {
            throw InstrumentException.DeviceError(cmd, error.ToString());
        }

        public void ThrowDeviceException(string cmd, Error error, string localizedText)
        {
            throw InstrumentException.DeviceError(cmd, error.ToString(), localizedText);
        }

        public bool IsInstrumentStandby(string answer)
        {
            return answer != null && answer.Trim() == "ST";
        }

        public bool IsInstrumentOk(string answer)
        {
            return answer != null && (answer.Trim() == "OK" || answer.Trim() == "+");
        }

        /// <summary>
        /// Busy answers: "BY", "BY#T&lt;ms&gt;", "BY#C&lt;n&gt;", "BY%&lt;p&gt;", "BY$&lt;text&gt;", each
        /// with an optional leading "+" (busy in background). Only "#T" gives a time; the others
        /// give 0.
        /// </summary>
        public bool ParseInstrumentBusyTimeout(string answer, ref int timeout)
        {
            char cModule = '\0';
            char cMotor = '\0';
            return IsInstrumentBusy(answer, ref cModule, ref cMotor, ref timeout);
        }

        /// <summary>
        /// Like <see cref="ParseInstrumentBusyTimeout"/>; letters between "BY" and the progress
        /// part name the busy module and motor, e.g. "BYMX#T500".
        /// </summary>
        public bool IsInstrumentBusy(string answer, ref char module, ref char motor, ref int timeout)
        {
            if (answer == null)
            {
                return false;
            }
            string sBusy = answer.Trim().TrimStart('+');
            if (!sBusy.StartsWith("BY"))
            {
                return false;
            }
            int iPos = 2;
            if (iPos < sBusy.Length && char.IsLetter(sBusy[iPos]))
            {
                module = sBusy[iPos++];
                if (iPos < sBusy.Length && char.IsLetter(sBusy[iPos]))
                {
                    motor = sBusy[iPos++];
                }
            }
            string sProgress = sBusy.Substring(iPos);
            timeout = 0;
            if (sProgress.StartsWith("#T"))
            {
                return int.TryParse(sProgress.Substring(2), out timeout);
            }
            return sProgress.Length == 0 || sProgress.StartsWith("#C") || sProgress.StartsWith("%") || sProgress.StartsWith("$");
        }

        /// <summary>
        /// Nothing is parked by this base; drivers with a park position override it.
        /// </summary>
        public virtual bool Unpark(IWin32Window owner)
        {
            return true;
        }

        /// <summary>
        /// Decodes the next frame of the port queue; null when none is complete in time.
        /// </summary>
        private string ReceiveFrame(int iTimeout)
        {
            if (m_oComPort == null)
            {
                throw new InstrumentException("ERR_NO_INSTRUMENT_BECAUSE_NO_PORT");
            }
            PortCommon port = (PortCommon)m_oComPort;
            TimeoutTicker oTimeout = new TimeoutTicker(iTimeout > 0 ? iTimeout : m_iDefaultTimeout);
            oTimeout.Start();

            m_oDecoder.StreamBytesStart();
            int iBytesRead = 0;
            do
            {
                port.ReadFromInstrument();
                for (; iBytesRead < port.BytesToRead; iBytesRead++)
                {
                    if (m_oDecoder.StreamStringByte(port.PeekQueue(iBytesRead)) == DecodingStreamState.END_OF_MESSAGE)
                    {
                        byte[] frame = new byte[m_oDecoder.StreamBytesLength];
                        port.ReadQueue(ref frame, 0, frame.Length);
                        return m_oDecoder.GetString(frame);
                    }
                }
                port.ReadDataEvent.WaitOne(10, false);
            }
            while (!oTimeout.IsTimeout());

            return null;
        }

        #endregion
    }
}
