using System;
using System.Runtime.Serialization;
using Garlario.At.Common;
using System.Threading;

namespace Garlario.At.Communication.Common
{
    public class CommunicationException : GarlarioException
    {
        /// <summary>
        /// message is a resource key looked up through CommunicationLocalization, such as
        /// "ERR_WRITE_SIMULATION_CONFIG_FILE".
        /// </summary>
        public CommunicationException(string message, Exception exception)
            : base(new ErrorMessage(CommunicationLocalization.ResourceManager, message), exception)
        { }

        public CommunicationException(string message, params object[] args)
            : base(new ErrorMessage(CommunicationLocalization.ResourceManager, message, args))
        { }

        /// <summary>
        /// This overload uses the text as given, without a resource lookup.
        /// </summary>
        public CommunicationException(string message)
            : base(message)
        { }

        protected CommunicationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        // Static logging device to get all exception.
        private static LoggingCommon m_oLogging = null;

        /// <summary>
        /// Sets the common logging device for all communication exceptions
        /// </summary>
        public static LoggingCommon Logger
        {
            // The logger is shared by all instances; Log does nothing until it is set.
            set { m_oLogging = value; }
        }


        /// <summary>
        /// Protected because this method should only be called internally.
        /// It simply logs that the exception has occurred.
        /// </summary>
        protected override void Log()
        {
            // Use Garlario Logging ...
            if (m_oLogging == null)
                return;

            // Locks on the logger object itself, waiting at most 2000 ms, so writes through other
            // code that locks the same object are serialized with this one.
            bool lockTaken = Monitor.TryEnter(m_oLogging, 2000);
            m_oLogging.Error(this.Message);
            if (lockTaken)
                Monitor.Exit(m_oLogging);

            // Reporter kommt IMMER aus Devmon. Sonst Dead-Lock (!)
        }

        /// <summary>
        /// Logs the extended details collected for this exception instead of just the message,
        /// under the same lock.
        /// </summary>
        public void LogAdvancedInfo()
        {
            // Use Garlario Logging ...
            if (m_oLogging == null)
                return;

            bool lockTaken = Monitor.TryEnter(m_oLogging, 2000);
            string information = CollectInformations.GetMessageText(this);
            m_oLogging.Error(information);
            if (lockTaken)
                Monitor.Exit(m_oLogging);

            // Reporter kommt IMMER aus Devmon. Sonst Dead-Lock (!)
        }
    }
}
