using Garlario.At.Common;

namespace Garlario.At.XFluor.Core
{
    /// <summary>
    /// Helper class to create one logger for the complete XFluior application
    /// </summary>
    /// <remarks>
    /// Is there really a propper way to pass references to the logger to the different part of the software?
    /// </remarks>
    public class LogManager
    {
        /// <summary>
        /// logger for xfluor application
        /// </summary>
        private static ApplicationLogging m_oInstance;
        /// <summary>
        /// Counts GetLogger calls only; the count is never decreased and Reset leaves it unchanged.
        /// </summary>
        private static int m_nNumOfReferences;

        /// <summary>
        /// Private constructor to prevent instatiation
        /// </summary>
        private LogManager()
        {
            m_nNumOfReferences = 0;
        }

        /// <summary>
        /// Get logger instance to log classes
        /// </summary>
        /// <returns>Logger of XFluorApplication</returns>
        public static ApplicationLogging GetLogger()
        {
            // we dont want thin custom stuff inside the core
            // thus liste company here:
            if (m_oInstance == null)
            {
                // Created lazily on first request; the check is unsynchronised, so concurrent
                // first calls may create more than one instance.
                m_oInstance = new ApplicationLogging("Garlario.At.XFluor");
            }
            m_nNumOfReferences++;
            return m_oInstance;
        }

        internal static int References { get { return m_nNumOfReferences; } }

        /// <summary>
        /// Reset logger
        /// </summary>
        public static void Reset()
        {
            // The next GetLogger call builds a new logger; references already handed out keep the
            // old one.
            m_oInstance = null;
        }

    }
}
