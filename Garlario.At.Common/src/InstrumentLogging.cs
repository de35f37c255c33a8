using log4net;

namespace Garlario.At.Common
{
    /// <summary>
    /// Summary: Log4net-logging 'Instrument'
    /// 
    /// The default constructor uses one shared static logger named
    /// "Instrument" (SAME logger for ALL electronics!).
    /// 
    /// _Member functions to use in your classes_
    /// 
    /// InstrumentLogging instr = 
    ///     new InstrumentLogging("YourClassName");
    /// 
    /// logs to "Instrument.YourClassName".
    /// 
    /// </summary>
    public class InstrumentLogging : LoggingCommon
    {
        public InstrumentLogging()
            : base(m_oStaticLogger)
        {
        }
        /// <summary>
        /// A non-empty name gives "Instrument.Name"; an empty name uses the shared logger, and a
        /// null name throws.
        /// </summary>
        public InstrumentLogging(string sName)
        {
            if (sName.Length > 0)
            {
                m_oLogger = LogManager.GetLogger("Instrument." + sName);
            }
            else
            {
                m_oLogger = m_oStaticLogger;
            }
        }

        protected static ILog m_oStaticLogger =
                LogManager.GetLogger("Instrument");
    };
}
