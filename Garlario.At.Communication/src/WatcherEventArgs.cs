using System;

namespace Garlario.At.Communication {

    /// <summary>
    /// Args for the MessageEntry objects
    /// </summary>
    public class WatcherEventArgs : EventArgs {

        /// <summary>
        /// Kommando for a state message
        /// </summary>
        public const string sStateMsgFlag = "state";

        /// <summary>
        /// Set once in the constructor and never changed afterwards, so a handler sees the status
        /// as it was when the event was raised.
        /// </summary>
        private readonly ChannelStatus m_eStatus;

        /// <summary>
        /// Referenz to Result
        /// </summary>
        /// <value>The result.</value>
        public ChannelStatus WatcherStatus {
            get { return m_eStatus; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WatcherEventArgs"/> class.
        /// </summary>
        public WatcherEventArgs(ChannelStatus status) {
            m_eStatus = status;
        }
    }

    /// <summary>
    /// Represents a message entry that is part of a communication process
    /// flow. It holds the message number sent by the device.
    /// </summary>
    public class StateMessageEventArgs : EventArgs {

        /// <summary>
        /// Message entry, result message coming from device for e.g. sample pinned
        /// </summary>
        private readonly ushort m_iMsg;

        /// <summary>
        /// Gets a reference to message Result
        /// </summary>
        public ushort Message {
            get { return m_iMsg; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StateMessageEventArgs"/> class.
        /// </summary>
        public StateMessageEventArgs(string[] sArgArray) {
            // There are two parameters in the array, the first is the msg command and has been splitted earlier
            if (sArgArray.Length != 2)
                throw new ArgumentException("Wrong number of parameters in MessageEntry");

            // TryParse rejects negatives, values above 65535 and non-numeric text, so for example
            // "70000" throws here instead of wrapping.
            if (false == UInt16.TryParse(sArgArray[1], out m_iMsg))
                throw new ArgumentException("Second parameter in MessageEntry can't be cast to UInt16.");
        }
    }
}
