/*
 * Supplies log4net loggers under the Measurement name. The parameterless constructor shares one
 * static logger. The named constructor uses the child logger Measurement.<name> and falls back to
 * the shared logger when the name is empty.
 */
namespace Garlario.At.Common
{
	/// <summary>
	/// Special log class for the measurement procedure.
	/// </summary>
	public class MeasurementLogging : LoggingCommon
	{
		protected static log4net.ILog m_oStaticLogger = log4net.LogManager.GetLogger("Measurement");

		public MeasurementLogging() : base(m_oStaticLogger)
		{
		}
		public MeasurementLogging(string sName)
		{
			if (sName.Length > 0) {
				m_oLogger = log4net.LogManager.GetLogger("Measurement." + sName);
			} else {
				m_oLogger = m_oStaticLogger;
			}
		}
	}
}
