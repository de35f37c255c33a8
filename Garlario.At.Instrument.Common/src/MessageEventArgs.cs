using System;

namespace Garlario.At.Instrument
{
    /// <summary>
    /// Notification of an instrument: a message text of the instrument, or the begin and end of
    /// an initialisation or a plate movement (see <see cref="InstrumentMessageType"/>).
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        private int m_iMessageID;
        private string m_sMessage = "";
        private InstrumentMessageType m_eMessageType = InstrumentMessageType.None;

        public MessageEventArgs()
        {
        }

        public MessageEventArgs(int iMessageID, string sMessage, InstrumentMessageType eMessageType)
        {
            m_iMessageID = iMessageID;
            m_sMessage = sMessage;
            m_eMessageType = eMessageType;
        }

        public InstrumentMessageType MessageType
        {
            get { return m_eMessageType; }
            set { m_eMessageType = value; }
        }

        /// <summary>
        /// For <see cref="InstrumentMessageType.Message"/> the instrument's text "MSGnnn: text".
        /// </summary>
        public string Message
        {
            get { return m_sMessage; }
        }
    }
}
