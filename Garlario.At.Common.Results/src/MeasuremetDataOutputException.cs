using System;
using System.Runtime.Serialization;

namespace Garlario.At.Common.Results
{
    /// <summary>
    /// Measurement data output exception.
    /// </summary>
    public class MeasuremetDataOutputException : GarlarioException
    {
        #region Field

        /// <summary>
        /// Shared by every instance and thread; while it is null, nothing is logged.
        /// </summary>
        private static ResultLogging m_oLogging = null;

        #endregion

        #region Property

        /// <summary>
        /// Logging
        /// </summary>
        public static ResultLogging Logger
        {
            // Write-only; assigning null switches logging off for all instances.
            set { m_oLogging = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasuremetDataOutputException"/> class.
        /// </summary>
        public MeasuremetDataOutputException() : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasuremetDataOutputException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public MeasuremetDataOutputException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasuremetDataOutputException"/> class.
        /// </summary>
        /// <param name="exception">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        /// <param name="message">The error message.</param>
        public MeasuremetDataOutputException(string message, Exception exception) :
            base(new ErrorMessage(MeasurementDataOutputLocalization.ResourceManager,message), exception)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasuremetDataOutputException"/> class.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="args">The arguments for the error message.</param>
        public MeasuremetDataOutputException(string message, params object[] args) :
            base(new ErrorMessage(MeasurementDataOutputLocalization.ResourceManager, message, args))
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasuremetDataOutputException"/> class.
        /// </summary>
        protected MeasuremetDataOutputException(SerializationInfo info,
                                                StreamingContext context) : base(info, context)
        {}

        #endregion

        #region method

        /// <summary>
        /// Logs the error message and the advanced info.
        /// </summary>
        protected override void Log()
        {
            if (null == m_oLogging)
                return;

            // Waits at most 2000 ms (2 s) for other writers locking the same logger object.
            bool bLocked = System.Threading.Monitor.TryEnter(m_oLogging,2000);
            m_oLogging.Error(Message);
            // Called while this thread holds the lock, so the message and its details go out
            // together; Monitor is reentrant, so the nested TryEnter does not wait.
            LogAdvancedInfo();
            if (bLocked)
                System.Threading.Monitor.Exit(m_oLogging);
        }

        /// <summary>
        /// Logs the advanced info.
        /// </summary>
        public void LogAdvancedInfo()
        {
            // Public, so it can be called without Log; it still needs a logger.
            if (null == m_oLogging)
                return;

            // Locks the same object as Log, so direct calls are serialized with it.
            bool bLocked = System.Threading.Monitor.TryEnter(m_oLogging, 2000);
            string sMessage = CollectInformations.GetMessageText(this);
            m_oLogging.Error(sMessage);
            if (bLocked)
                System.Threading.Monitor.Exit(m_oLogging);
        }

        #endregion

    }
}
