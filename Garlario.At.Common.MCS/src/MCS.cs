#region Using directives

using System;
using System.Linq;

using MCSLib;													// MCS COM Library
using System.Runtime.InteropServices;						// Required for Marshal.ReleaseComObject()
using System.Runtime.CompilerServices;						// To indicate that event add should be synchronised

#endregion

namespace Garlario.At.Common
{
    /// <summary>
    /// This class is needed to receive acknowledges on a Posted message
    /// </summary>
    internal class MCSReseive2 : IReceiveMsg
    {
        #region constructors

        public MCSReseive2(MCS sender)
        {
            m_oMCS = sender;
        }

        #endregion

        #region Declarations

        private MCS m_oMCS;

        #endregion

        #region Public methods

        public void OnMsg(int MsgID, string MsgType, string MsgValue, string MsgGroup, string Sender,
                        string SenderGroup, string Receiver, DateTime Timestamp)
        {
            m_oMCS.OnMsg(MsgID, MsgType, MsgValue, MsgGroup, Sender, SenderGroup,
                        Receiver, Timestamp);
        }

        #endregion

    }//End of class MCSReseive2

    /// <summary>
    /// Handles everything that has to do with MCS
    /// </summary>
    public class MCS : MarshalByRefObject, IReceiveMsg, IDisposable
    {
        #region enum

        public enum AckResult
        {
            OK = 0,
            Timeout = 1,
            Failed = 2
        }

        #endregion

        #region constructors

        public MCS()
        {
            m_iPartnerID = -1;
            m_sLogOnName = string.Empty;
            // The acknowledgement sink is created once here and reused for every acknowledged
            // post.
            m_oAckMsg = new MCSAckMsg(this);
        }

        ~MCS()
        {
            // Passes false so that only logging happens; the COM object is not released from the
            // finalizer thread.
            dispose(false);

            try
            {
                m_oLog.Debug("MCS: ~MCS called");
            }
            catch (Exception)
            { } // Do nothing
        }

        #endregion

        #region Events

        #region Acknowledge event

        public delegate void AcknowledgeEventHandler(object sender, AcknowledgeEventArgs e);

        private AcknowledgeEventHandler m_oAcknowledgeEvent;

        public event AcknowledgeEventHandler AcknowledgeEvent
        {
            // Synchronized locks on this instance, so adding and removing handlers from several
            // threads cannot lose a subscription.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_oAcknowledgeEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_oAcknowledgeEvent -= value; }
        }
        #endregion

        #region MessageReceived event

        public delegate void MessageReceivedEventHandler(object sender, MessageReceivedEventArgs e);

        private MessageReceivedEventHandler m_oMessageReceivedEvent;

        public event MessageReceivedEventHandler MessageReceivedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_oMessageReceivedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_oMessageReceivedEvent -= value; }
        }
        #endregion

        #endregion

        #region Declarations

        private MCSAckMsg m_oAckMsg;
        private int m_iPartnerID;
        private string m_sLogOnName;
        /// <summary>
        /// Defaults to true, so LogOn disables the server's automatic logoff unless a caller clears
        /// this first.
        /// </summary>
        private bool m_bDisableAutoLogOff = true;

        /// <summary>
        /// The MCS component that has been found using a Monikor.
        /// </summary>
        private MsgSrv m_oMCS = null;

        /// <summary>
        /// the cookie that was returned by the LogOn method.
        /// </summary>
        private LogOnCookie m_oCookie = null;

        /// <summary>
        /// The logging object
        /// </summary>
        private CommonLogging m_oLog = new CommonLogging();

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            dispose(true);
            GC.SuppressFinalize(this);
        }

        public void dispose(bool bDispose)
        {
            // Managed and COM references are touched only on an explicit Dispose; from the
            // finalizer those objects may already be finalised.
            if (bDispose)
            {
                m_oCookie = null;
                m_oAckMsg = null;

                // This will remove it instantly sinds it also destroys the COM wrapper.
                if (m_oMCS != null)
                {
                    // Releasing the wrapper frees the COM server straight away instead of waiting
                    // for the runtime wrapper to be finalised.
                    if (Marshal.IsComObject(m_oMCS)) Marshal.ReleaseComObject(m_oMCS);
                }

                m_oMCS = null;
            }

            // Logging can fail during finalisation, so any exception is swallowed to keep it out
            // of the finalizer thread.
            try
            {
                m_oLog.Debug("MCS: dispose called");
            }
            catch (Exception)
            { } // Do nothing
        }

        #endregion

        #region OnMessageReceived

        /// <summary>
        /// Fire the MessageReceived event
        /// </summary>
        protected virtual void OnMessageReceived(MessageReceivedEventArgs e)
        {
            // The handler field is read twice without a lock, so a concurrent remove between the
            // check and the call can leave it null.
            if (m_oMessageReceivedEvent != null)
            {
                m_oMessageReceivedEvent(this, e);
            }
        }

        #endregion

        #region OnAcknowledgeReceived

        /// <summary>
        /// Fire the Acknowledge event
        /// </summary>
        protected virtual void OnAcknowledgeReceived(AcknowledgeEventArgs e)
        {
            if (m_oAcknowledgeEvent != null)
            {
                m_oAcknowledgeEvent(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Property for LogOnName.
        /// Gives back the name used for the logon.
        /// </summary>
        public string LogOnName
        {
            get { return m_sLogOnName; }
        }

        /// <summary>
        /// Property for PartnerID.
        /// Gives back the id of the uses returned from the logon.
        /// </summary>
        public int PartnerID
        {
            get { return m_iPartnerID; }
        }

        /// <summary>
        /// Property for DisableAutoLogOff.
        /// </summary>
        public bool DisableAutoLogOff
        {
            get { return m_bDisableAutoLogOff; }
            set { m_bDisableAutoLogOff = value; }
        }

        /// <summary>
        /// The subscribe message MCS will deliver messages to the client when they match the subscription filter
        /// </summary>
        /// <param name="MsgType">message Type</param>
        /// <param name="Value">Message Value</param>
        /// <param name="MsgGroup">Message Group</param>
        /// <param name="Sender"> Sender</param>
        /// <param name="SenderGroup">Sender Group</param>
        /// <param name="Receiver">Receiver</param>
        public bool Subscribe(string MsgType, string Value, string MsgGroup, string Sender, string SenderGroup,
                                string Receiver, int Persistent)
        {
            int iSuscription;

            // Return false if  the m_iPartnerID is invalid.
            if (m_iPartnerID == -1) return false;

            iSuscription = 0;

            try
            {
                // The subscription uses the cookie's partner id, unlike SendMessage and
                // PostMessage, which use the cached m_iPartnerID.
                iSuscription = m_oMCS.Subscribe(m_oCookie.PartnerID, MsgType, Value, MsgGroup, Sender,
                                    SenderGroup, Receiver, Persistent);
            }
            catch (COMException e)
            {
                m_oLog.Error("MCS: Subscribe; COMException: " + e.Message);

                // We don't want to cover the exception, we want to catch it higher up.
                throw e;
            }
            catch (Exception e)
            {
                m_oLog.Error("MCS: Subscribe; Exception: " + e.Message);

                // We don't want to cover the exception, we want to catch it higher up.
                throw e;
            }

            // Return false if the subscription was unsuccessful.
            if (iSuscription < 1)
            {
                m_oLog.Error("MCS: Subscribe; Subscription failed!");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Send MCS message.
        /// </summary>
        public int SendMessage(string Receiver, string MsgType, string MsgValue, string MsgGroup,
                                string MsgSenderGroup, int RealTime, int TimeOut)
        {
            // Return 0, if the m_iPartnerID is invalid.
            if (m_iPartnerID == -1) return 0;

            // A mismatch between the cookie and the cached partner id is only logged; the call
            // still goes out using m_iPartnerID.
            if (m_oCookie != null &&
                m_oCookie.PartnerID != m_iPartnerID)
            {
                m_oLog.Error("MCS: SendMessage; m_oCoolie.PartnerID = " +
                                m_oCookie.PartnerID +
                                ", m_iPartnerID = " +
                                m_iPartnerID);
            }

            // Returns 0 without contacting the server when not logged on, so callers cannot tell
            // that case apart from a server result of 0.
            return m_oMCS.SendMessage(m_iPartnerID, Receiver, MsgType, MsgValue, MsgGroup,
                                MsgSenderGroup, 0, RealTime, TimeOut, 0);
        }

        public bool PostMessage(string Receiver, string MsgType, string MsgValue, string MsgGroup,
                                string MsgSenderGroup, bool Acknowledge, int RealTime, int TimeOut)
        {
            // Return false, if the m_iPartnerID is invalid.
            if (m_iPartnerID == -1) return false;

            if (m_oCookie != null &&
                m_oCookie.PartnerID != m_iPartnerID)
            {
                m_oLog.Error("MCS: SendMessage; m_oCoolie.PartnerID = " +
                                m_oCookie.PartnerID +
                                ", m_iPartnerID = " +
                                m_iPartnerID);
            }

            // With Acknowledge set, the shared m_oAckMsg object receives the OnAck callback, which
            // raises AcknowledgeEvent with the message id; without it no acknowledgement event is
            // raised for this post.
            if (Acknowledge)
            {
                // Use this to send an message and wait for acknowledge.
                m_oMCS.PostMessage(m_iPartnerID, Receiver, MsgType, MsgValue, MsgGroup,
                                    MsgSenderGroup, m_oAckMsg, RealTime, TimeOut, 0);
            }
            else
            {
                // Use this to send in an async fashion.
                m_oMCS.PostMessage(m_iPartnerID, Receiver, MsgType, MsgValue, MsgGroup,
                                    MsgSenderGroup, null, RealTime, TimeOut, 0);
            }


            // True only means the post was handed to the server, not that it was delivered or
            // acknowledged.
            return true;
        }

        /// <summary>
        /// The initial call requred to connect to MCS.
        /// </summary>
        public bool LogOn(string LogOnName)
        {
            string sProgID;
            Type oMSG;

            // Validate input parameter
            if (string.IsNullOrEmpty(LogOnName))
            {
                // Both null and an empty string are rejected with this exception type.
                throw new ArgumentNullException("LogOnName");
            }

            sProgID = "MCS.MsgSrv";
            oMSG = null;

            try
            {

                // Get instance of MCSLIb component by its ProgID; a missing server throws, so the
                // failure is logged and rethrown below.
                m_oMCS = (MsgSrv)Microsoft.VisualBasic.Interaction.CreateObject(sProgID, "");

                // Create a connection to MCS.
                m_oCookie = (LogOnCookie)m_oMCS.LogOn(LogOnName, this);

                // Read the partner id provided by MCS
                m_iPartnerID = m_oCookie.PartnerID;

                // Disable the automatic logoff feature of MCS.
                if (m_bDisableAutoLogOff)
                {
                    // Runs only when DisableAutoLogOff is true, which is the default; set the
                    // property before LogOn, because changing it afterwards has no effect on the
                    // open connection.
                    m_oMCS.DisableAutoLogOff(m_iPartnerID);
                }

                // Caps the server at one delivery in flight for this partner, so OnMsg callbacks
                // for this partner arrive one at a time rather than overlapping.
                m_oMCS.SetMaxConcurrentDeliveries(m_iPartnerID, 1);
            }
            catch (COMException e)
            {
                m_oLog.Error("MCS: LogOn; COMException: " + e.Message);

                // We don't want to cover the exception, we want to catch it higher up.
                throw e;
            }
            catch (Exception e)
            {
                m_oLog.Error("MCS: LogOn; Exception: " + e.Message);

                // We don't want to cover the exception, we want to catch it higher up.
                throw e;
            }

            // The name is stored only when all COM calls succeeded; after an exception LogOnName
            // keeps its previous value.
            m_sLogOnName = LogOnName;

            // A negative partner id from the server means the logon was not accepted; the name is
            // still recorded and the method returns false instead of throwing.
            if (m_iPartnerID < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cleans up connection to MCS
        /// </summary>
        public void LogOff()
        {
            // As in Dispose, the COM object is released explicitly so the server connection
            // ends straight away instead of waiting for the garbage collector.
            m_oCookie = null;
            if (m_oMCS != null)
            {
                if (Marshal.IsComObject(m_oMCS)) Marshal.ReleaseComObject(m_oMCS);
            }
            m_oMCS = null;

            m_oLog.Error("MCS: LogOff");
        }

        /// <summary>
        /// Required to avoid unexpected timeout exceptions when calling remote interfaces.
        /// </summary>
        public override System.Object InitializeLifetimeService()
        {
            // Force infinit lifetime of the object to prevent connection sudden dissapearences.
            return null;
        }

        #region MCS Receive Methods

        public void OnAck(int MsgID, MCSLib.AckResult Result)
        {
            AcknowledgeEventArgs oEA = new AcknowledgeEventArgs(MsgID, Result);

            OnAcknowledgeReceived(oEA);
        }

        public void OnMsg(int MsgID, string MsgType, string MsgValue, string MsgGroup, string Sender,
            string SenderGroup, string Receiver, DateTime Timestamp)
        {
            MessageReceivedEventArgs oMEA = new MessageReceivedEventArgs(
                MsgID, MsgType, MsgValue, MsgGroup, Sender, SenderGroup, Receiver, Timestamp);


            // Fire the MessageReceivedEvent
            OnMessageReceived(oMEA);
        }
        #endregion

    }//End of class MCS


    /// <summary>
    /// Event that is raised when an receipt message is received
    /// on an previously posted message
    /// </summary>
    public class AcknowledgeEventArgs : EventArgs
    {
        private readonly int iMsgID;
        private readonly MCS.AckResult enumAckResult;

        public AcknowledgeEventArgs(int MsgID, MCSLib.AckResult Result)
        {
            iMsgID = MsgID;
            // Casts by numeric value, so the OK, Timeout and Failed values 0, 1 and 2 must keep
            // matching the COM library's values.
            enumAckResult = (MCS.AckResult)Result;
        }

        /// <summary>
        /// Property that is used to
        /// link this message to a earlier sent message
        /// </summary>
        public int MsgID
		{
			get
			{
				return(iMsgID);
			}
		}

        /// <summary>
		/// Property for AckResult.
		/// </summary>
		public MCS.AckResult AckResult
		{
			get
			{
				return(enumAckResult);
			}
		}

	}//End of class AcknowledgeEventArgs

    /// <summary>
    /// Event that is raised when an instrument message is received
    /// </summary>
    public class MessageReceivedEventArgs : EventArgs
	{
        private readonly int iMsgID;
        private readonly string sMsgType;
        private readonly string sMsgValue;
        private readonly string sMsgGroup;
        private readonly string sSender;
        private readonly string sSenderGroup;
        private readonly string sReceiver;
        private readonly DateTime oTimestamp;

        #region Constructor

        public MessageReceivedEventArgs(int MsgID, string MsgType, string MsgValue, string MsgGroup,
                                        string Sender, string SenderGroup, string Receiver, DateTime Timestamp)
		{
			iMsgID = MsgID;
			sMsgType = MsgType;
			sMsgValue = MsgValue;
			sMsgGroup = MsgGroup;
			sSender = Sender;
			sSenderGroup = SenderGroup;
			sReceiver = Receiver;
			oTimestamp = Timestamp;
		}

		#endregion

        #region Properties

        /// <summary>
		/// Property that is used to
		/// link this message to a earlier sent message
		/// </summary>
		public int MsgID
		{
			get
			{
				return(iMsgID);
			}
		}

		/// <summary>
		/// Property that that defines what type of message it is
		/// </summary>
		public string MsgType
		{
			get
			{
				return(sMsgType);
			}
		}

		/// <summary>
		/// Property containing the message value
		/// </summary>
		public string MsgValue
		{
			get
			{
				return(sMsgValue);
			}
		}

		/// <summary>
		/// Property containing the MessageGroup
		/// </summary>
		public string MsgGroup
		{
			get
			{
				return(sMsgGroup);
			}
		}

		/// <summary>
		/// Property defining the instrument that sent this message
		/// </summary>
		public string Sender
		{
			get
			{
				return(sSender);
			}
		}

		/// <summary>
		/// Property defining to what group this message belongs (not used)
		/// </summary>
		public string SenderGroup
		{
			get
			{
				return(sSenderGroup);
			}
		}


        /// <summary>
        /// Property defining the receiver of this message
        /// </summary>
		public string Receiver
		{
			get
			{
				return(sReceiver);
			}
		}

		/// <summary>
		/// Property containing the timestamp
		/// </summary>
		public DateTime Timestamp
		{
			get
			{
				return(oTimestamp);
			}
		}

		#endregion

	}//End of class MessageReceivedEventArgs
}


namespace Garlario.At.Common
{
    /// <summary>
    /// This class is needed to receive acknowledges on a Posted message.
    /// </summary>
    internal class MCSAckMsg : IAckMsg
    {
        #region constructors

        public MCSAckMsg(MCS sender)
        {
            m_oMCS = sender;
        }

        #endregion

        #region Declarations

        private MCS m_oMCS;

        #endregion

        #region Public methods

        public void OnAck(int MsgID, MCSLib.AckResult oResult)
        {
            m_oMCS.OnAck(MsgID, oResult);
        }

        #endregion

    }//End of class MCSAckMsg
}
