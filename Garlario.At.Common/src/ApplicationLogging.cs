using log4net;

namespace Garlario.At.Common
{
	/// <summary>
	/// Log4net-logging of an application under the logger name it gives.
	/// </summary>
	public class ApplicationLogging : LoggingCommon
	{
		public ApplicationLogging(string sLoggerName)
			: base(LogManager.GetLogger(sLoggerName))
		{
		}
	}

	/// <summary>
	/// Log4net-logging 'Common': one shared logger named "Common".
	/// </summary>
	public class CommonLogging : LoggingCommon
	{
		public CommonLogging()
			: base(m_oStaticLogger)
		{
		}

		protected static ILog m_oStaticLogger = LogManager.GetLogger("Common");
	}
}
