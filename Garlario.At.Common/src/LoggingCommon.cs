/*
 * Wraps one log4net ILog and adds level-specific methods, dumps of byte, integer and double
 * arrays, and a temporary change of the logger's own level. Derived classes either pass a logger
 * to the protected constructor or assign m_oLogger themselves; every method dereferences it, so it
 * must be set before use. Each dump method builds a header from a count mask and appends the text
 * from BinaryDump. It can prefix the caller's message with the "{0} : {1}" mask, then sends the
 * result at the chosen level. AdjustLogLevel and ResetLogLevel share m_OriginalLevel to remember
 * and restore the level.
 */
using System;
using log4net;
using log4net.Core;

namespace Garlario.At.Common
{

    public abstract class LoggingCommon
    {
        /// <summary>
        /// Leaves m_oLogger null, so the derived constructor has to assign it, as the name-taking
        /// constructor of CommunicationLogging does.
        /// </summary>
        protected LoggingCommon()
        {
        }

        /// <summary>
        /// The subclasses' default constructors pass one shared static logger here, so all such
        /// instances write to the same logger.
        /// </summary>
        protected LoggingCommon(ILog oLogger)
        {
            m_oLogger = oLogger;
        }

        /// <summary>
        /// Only affects byte dumps: it is passed to BinaryDump for byte arrays and not for integer
        /// or double arrays.
        /// </summary>
        public bool ShowAscii
        {
            get
            {
                return m_bShowAscii;
            }
            set
            {
                m_bShowAscii = value;
            }
        }

        /// <summary>
        /// Reports only a level set directly on this logger; when the level is inherited, the
        /// logger's own level is null and the fallback text is returned.
        /// </summary>
        public string LogLevel
        {
            get
            {
                ILogger logger = m_oLogger.Logger;
                log4net.Repository.Hierarchy.Logger hierarchyLogger = logger as log4net.Repository.Hierarchy.Logger; 
                if (hierarchyLogger != null && hierarchyLogger.Level != null)
                {
                    return hierarchyLogger.Level.Name; 
                }
                else
                {
                    return "Unknown (perhaps inherited from parent logger)";
                }
            }

        }

        /// <summary>
        /// For count 3 the result is "Memory Dump: 3 byte(s)", a newline, then the BinaryDump text
        /// using " " as separator.
        /// </summary>
        private string GetDump(byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns)
        {
            string sDump = BinaryDump.Dump(arrBytes, offset, count, dumpType, columns, " ", m_bShowAscii);
            string sDumpMessage = string.Format(m_sMemoryDumpMask + Environment.NewLine, count);
            return sDumpMessage + sDump;
        }

        /// <summary>
        /// The integer and double dumps pass columns before the dump type to BinaryDump and do not
        /// use ShowAscii.
        /// </summary>
        private string GetDump(int[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string sDump = BinaryDump.Dump(arrData, offset, count, columns, dumpType, " ");
            string sDumpMessage = string.Format(m_sIntegerDumpMask + Environment.NewLine, count);
            return sDumpMessage + sDump;
        }

        private string GetDump(double[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string sDump = BinaryDump.Dump(arrData, offset, count, columns, dumpType, " ");
            string sDumpMessage = string.Format(m_sDoubleDumpMask + Environment.NewLine, count);
            return sDumpMessage + sDump;
        }

        public void Debug(object message)
        {
            m_oLogger.Debug(message);
        }

        public void Debug(object message, Exception ex)
        {
            m_oLogger.Debug(message, ex);
        }

        /// <summary>
        /// The dump string is built before log4net checks whether the level is enabled, so large
        /// arrays are formatted even when nothing gets logged.
        /// </summary>
        public void DebugDump(byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns)
        {
            string dump = GetDump(arrBytes, offset, count, dumpType, columns);
            m_oLogger.Debug(dump);
        }

        /// <summary>
        /// With the message "Rx", the logged text starts "Rx : Memory Dump: 3 byte(s)" and
        /// continues with the dump. A null message throws on ToString before anything is logged.
        /// </summary>
        public void DebugDump(object message, byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns)
        {
            string dump = GetDump(arrBytes, offset, count, dumpType, columns);
            string sDumpMessage = string.Format(m_sTextDumpMask, message.ToString(), dump);
            m_oLogger.Debug(sDumpMessage);
        }

        public void DebugDump(int[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            m_oLogger.Debug(dump);
        }

        public void DebugDump(object message, int[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            string sDumpMessage = string.Format(m_sTextDumpMask, message.ToString(), dump);
            m_oLogger.Debug(sDumpMessage);
        }

        public void DebugDump(double[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            m_oLogger.Debug(dump);
        }

        public void DebugDump(object message, double[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            string sDumpMessage = string.Format(m_sTextDumpMask, message.ToString(), dump);
            m_oLogger.Debug(sDumpMessage);
        }

        public void Info(object message)
        {
            m_oLogger.Info(message);
        }

        public void Info(object message, Exception ex)
        {
            m_oLogger.Info(message, ex);
        }

        public void InfoDump(byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns)
        {
            string dump = GetDump(arrBytes, offset, count, dumpType, columns);
            m_oLogger.Info(dump);
        }

        public void InfoDump(object message, byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns)
        {
            string dump = GetDump(arrBytes, offset, count, dumpType, columns);
            string sDumpMessage = string.Format(m_sTextDumpMask, message.ToString(), dump);
            m_oLogger.Info(sDumpMessage);
        }

        public void InfoDump(int[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            m_oLogger.Info(dump);
        }

        public void InfoDump(object message, int[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            string sDumpMessage = string.Format(m_sTextDumpMask, message.ToString(), dump);
            m_oLogger.Info(sDumpMessage);
        }

        public void InfoDump(double[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            m_oLogger.Info(dump);
        }

        public void InfoDump(object message, double[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            string sDumpMessage = string.Format(m_sTextDumpMask, message.ToString(), dump);
            m_oLogger.Info(sDumpMessage);
        }

        // Short forms of the info dumps: the whole array or a part of it, integers as DecInt32,
        // 12 columns.
        public void InfoDump(object message, int[] arrData)
        {
            InfoDump(message, arrData, 0, arrData.Length, DumpType.DecInt32, 12);
        }

        public void InfoDump(object message, int[] arrData, int offset, int count)
        {
            InfoDump(message, arrData, offset, count, DumpType.DecInt32, 12);
        }

        public void InfoDump(object message, int[] arrData, int offset, int count, DumpType dumpType)
        {
            // Shares the 12-column default with the other short forms but lets the caller choose
            // the dump type.
            InfoDump(message, arrData, offset, count, dumpType, 12);
        }

        public void InfoDump(object message, double[] arrData, int offset, int count, DumpType dumpType)
        {
            InfoDump(message, arrData, offset, count, dumpType, 12);
        }

        /// <summary>
        /// Warn, Error and Fatal offer byte and integer dumps only; double arrays can be dumped at
        /// Debug and Info.
        /// </summary>
        public void Warn(object message)
        {
            m_oLogger.Warn(message);
        }

        public void Warn(object message, Exception ex)
        {
            m_oLogger.Warn(message, ex);
        }

        public void WarnDump(byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns)
        {
            string dump = GetDump(arrBytes, offset, count, dumpType, columns);
            m_oLogger.Warn(dump);
        }

        public void WarnDump(object message, byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns)
        {
            string dump = GetDump(arrBytes, offset, count, dumpType, columns);
            string sDumpMessage = string.Format(m_sTextDumpMask, message.ToString(), dump);
            m_oLogger.Warn(sDumpMessage);
        }

        public void WarnDump(int[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            m_oLogger.Warn(dump);
        }

        public void WarnDump(object message, int[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            string sDumpMessage = string.Format(m_sTextDumpMask, message.ToString(), dump);
            m_oLogger.Warn(sDumpMessage);
        }

        public void Error(object message)
        {
            m_oLogger.Error(message);
        }

        public void Error(object message, Exception ex)
        {
            m_oLogger.Error(message, ex);
        }

        public void ErrorDump(byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns)
        {
            string dump = GetDump(arrBytes, offset, count, dumpType, columns);
            m_oLogger.Error(dump);
        }

        public void ErrorDump(object message, byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns)
        {
            string dump = GetDump(arrBytes, offset, count, dumpType, columns);
            string sDumpMessage = string.Format(m_sTextDumpMask, message.ToString(), dump);
            m_oLogger.Error(sDumpMessage);
        }

        public void ErrorDump(int[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            m_oLogger.Error(dump);
        }

        public void ErrorDump(object message, int[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            string sDumpMessage = string.Format(m_sTextDumpMask, message.ToString(), dump);
            m_oLogger.Error(sDumpMessage);
        }

        public void Fatal(object message)
        {
            m_oLogger.Fatal(message);
        }

        public void Fatal(object message, Exception ex)
        {
            m_oLogger.Fatal(message, ex);
        }

        public void FatalDump(byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns)
        {
            string dump = GetDump(arrBytes, offset, count, dumpType, columns);
            m_oLogger.Fatal(dump);
        }

        public void FatalDump(object message, byte[] arrBytes, int offset, int count, BinaryDumpType dumpType, int columns)
        {
            string dump = GetDump(arrBytes, offset, count, dumpType, columns);
            string sDumpMessage = string.Format(m_sTextDumpMask, message.ToString(), dump);
            m_oLogger.Fatal(sDumpMessage);
        }

        public void FatalDump(int[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            m_oLogger.Fatal(dump);
        }

        public void FatalDump(object message, int[] arrData, int offset, int count, DumpType dumpType, int columns)
        {
            string dump = GetDump(arrData, offset, count, dumpType, columns);
            string sDumpMessage = string.Format(m_sTextDumpMask, message.ToString(), dump);
            m_oLogger.Fatal(sDumpMessage);
        }

        /// <summary>
        /// Exposes the wrapped logger so callers can use log4net features not forwarded here, such
        /// as IsDebugEnabled.
        /// </summary>
        public ILog Log
        {
            get
            {
                return m_oLogger;
            }
        }
		
        /// <summary>
        /// Raises detail temporarily. The first call stores the logger's own level in
        /// m_OriginalLevel, and later calls keep that stored value. If the stored level is above
        /// Debug, such as Warn, the level is set to sLevel. If it is Debug or lower, nothing
        /// changes. If the logger has no own level (null, inherited), the level is always set.
        /// Requires a log4net hierarchy logger, since the cast result is used without a null check.
        /// </summary>
        public void AdjustLogLevel(string sLevel)
        {
            ILogger logger = m_oLogger.Logger;
            log4net.Repository.Hierarchy.Logger hierarchyLogger = logger as log4net.Repository.Hierarchy.Logger;

            // Off marks that no original level has been captured yet.
            if (m_OriginalLevel == Level.Off)
            {
                m_OriginalLevel = hierarchyLogger.Level;
            }
            // An unmatched name resolves to Info, so a mistyped name sets Info rather than
            // failing.
            Level keepLevel = ConvertLevel(logger.Repository, sLevel);

            if (m_OriginalLevel != null)
            {
                // Levels are compared by value: Info, Warn, Error and Fatal are above Debug, so
                // only a less detailed original level is overridden.
                if (m_OriginalLevel > Level.Debug)
                {
                    hierarchyLogger.Level = keepLevel;
                }
            }
            else
            {
                hierarchyLogger.Level = keepLevel;
            }
        }

        /// <summary>
        /// Restores the captured level, including null, which returns the logger to its inherited
        /// level. m_OriginalLevel is not reset, so a later AdjustLogLevel compares against the same
        /// captured level.
        /// </summary>
        public void ResetLogLevel()
        {
            ILogger logger = m_oLogger.Logger;
            log4net.Repository.Hierarchy.Logger hierarchyLogger = logger as log4net.Repository.Hierarchy.Logger;

            if (m_OriginalLevel != Level.Off)
            {
                hierarchyLogger.Level = m_OriginalLevel;
            }
        }

        /// <summary>
        /// Matches the name exactly against the repository's level map, so "DEBUG" matches the
        /// built-in level while "debug" does not and yields Info. The result is a new Level with
        /// the same value and name.
        /// </summary>
        private Level ConvertLevel(log4net.Repository.ILoggerRepository oRep, string sLevel)
        {
            foreach (Level lvl in oRep.LevelMap.AllLevels)
            {
                if (sLevel == lvl.Name)
                {
                    return new Level(lvl.Value, lvl.Name);
                }
            }
            return Level.Info;
        }


        /// <summary>
        /// Set once by this class's constructor or by the derived constructor; all forwarding
        /// methods use it without a null check.
        /// </summary>
        protected ILog m_oLogger;
        /// <summary>
        /// The {0} in each count mask receives the count passed to the dump; derived classes may
        /// change these protected masks.
        /// </summary>
        protected string m_sDoubleDumpMask = "Double Dump: {0} double(s)";
        protected string m_sIntegerDumpMask = "Integer Dump: {0} integer(s)";
        protected string m_sMemoryDumpMask = "Memory Dump: {0} byte(s)";
        /// <summary>
        /// Receives the caller's message as {0} and the full dump text, header included, as {1}.
        /// </summary>
        protected string m_sTextDumpMask = "{0} : {1}";
        protected bool m_bShowAscii = false;
        /// <summary>
        /// Level.Off is used as the not-yet-captured marker shared by AdjustLogLevel and
        /// ResetLogLevel.
        /// </summary>
        protected Level m_OriginalLevel = Level.Off;
};

}
