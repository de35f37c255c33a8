namespace Garlario.At.Common
{
	/// <summary>
	/// Special log class for the result storage.
	/// </summary>
	public class ResultLogging : LoggingCommon
	{
		protected static log4net.ILog m_oStaticLogger = log4net.LogManager.GetLogger("Result");

		/// <summary>
		/// All instances made this way share the "Result" logger.
		/// </summary>
		public ResultLogging() : base(m_oStaticLogger)
		{
		}
		public ResultLogging(string sName)
		{
			// A named logger sits under "Result"; an empty name uses the shared logger, and a null
			// name throws.
			if (sName.Length > 0) {
				m_oLogger = log4net.LogManager.GetLogger("Result." + sName);
			} else {
				m_oLogger = m_oStaticLogger;
			}
		}
	}
}
