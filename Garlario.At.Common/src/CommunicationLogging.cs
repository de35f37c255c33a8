using log4net;

namespace Garlario.At.Common
{
    /// <summary>
    /// Summary: Log4net-logging 'Communication'
    /// 
    /// The default constructor uses one shared static logger named
    /// "Communication" (SAME logger for ALL electronics!).
    /// 
    /// _Member functions to use in your classes_
    /// 
    /// CommunicationLogging comm = 
    ///     new CommunicationLogging("YourClassName");
    /// 
    /// logs to "Communication.YourClassName".
    /// 
    /// </summary>
    public class CommunicationLogging : LoggingCommon
    {
        public CommunicationLogging()
            : base(m_oStaticLogger)
        {
        }
        /// <summary>
        /// A non-empty name gives a child logger, "Communication.Port" for "Port"; a null name
        /// throws on Length.
        /// </summary>
        public CommunicationLogging(string sName)
        {
            if (sName.Length > 0)
            {
                m_oLogger = LogManager.GetLogger("Communication." + sName);
            }
            else
            {
                m_oLogger = m_oStaticLogger;
            }
        }

        /// <summary>
        /// Created once per process and shared by every instance built without a name or with an
        /// empty one.
        /// </summary>
        protected static ILog m_oStaticLogger =
                LogManager.GetLogger("Communication");
    };
}
