/*
 * Exceptions of this type log through one static logger shared by every instance, and both logging
 * methods do nothing until Logger has been set. Each write first waits up to two seconds to lock
 * the logger. It then writes the error even if the lock was not obtained, and releases only a lock
 * it actually took.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Garlario.At.Common
{
    [Serializable()]
    public class CommonException : GarlarioException
    {
		static private LoggingCommon m_oLogging = null;
		static public LoggingCommon Logger
		{
			set {m_oLogging = value;}
		}

        protected override void Log()
        {
			if (m_oLogging == null)
				return;

			bool bLocked = System.Threading.Monitor.TryEnter (m_oLogging, 2000);
			m_oLogging.Error(Message);
			if (bLocked)
				System.Threading.Monitor.Exit (m_oLogging);
        }

		public void LogAdvancedInfo()
		{
			if (m_oLogging == null)
				return;

			bool bLocked = System.Threading.Monitor.TryEnter (m_oLogging, 2000);
			// Unlike Log, this writes the text that CollectInformations builds from the whole
			// exception, not just Message.
			string sMessage = CollectInformations.GetMessageText(this);
			m_oLogging.Error(sMessage);
			if (bLocked)
				System.Threading.Monitor.Exit (m_oLogging);
		}

		#region constructors
		public CommonException(ErrorMessage errorMessage) : base(errorMessage)
		{}
		public CommonException(string message) : base(message)
		{}
        public CommonException(ErrorMessage errorMessage, System.Exception exception):base(errorMessage, exception)
        {}
		protected CommonException(SerializationInfo info,StreamingContext context):base(info, context)
		{}
		#endregion

	}
}
