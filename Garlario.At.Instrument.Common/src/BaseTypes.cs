#region Namespaces

using System;
using System.Text.RegularExpressions;
using System.Resources;

#endregion

namespace Garlario.At.Instrument
{
    /// <summary>
    /// Error object
    /// </summary>
    public class Error
    {
        #region Error numbers

        /// <summary>
        /// Error numbers an instrument (or the simulator) reports as "ERRnnn: text".
        /// </summary>
        public const int Communication = 1;
        public const int InvalidParameter = 3;
        public const int SimSimuUIErrorGeneralException = 500;
        public const int SimSimuUIErrorGeneralAbortExternal = 501;
        public const int SimSimuUIErrorGeneralExceptionExternal = 502;

        #endregion

        #region MemberVariables

        /// <summary>
        /// Shared by every Error instance; set once through ResourceManager before parsing so new
        /// errors are localized.
        /// </summary>
        static ResourceManager m_oResMan;

        /// <summary>
        /// Stays -1 when the message constructor's Parse returns false without matching.
        /// </summary>
        private int m_iError = -1;
        private string m_sText = "";
        private string m_sTextLocalized = "";

        /// <summary>
        /// Null when the reply carries no '|' parameter section.
        /// </summary>
        private string[] m_arrParameters;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor class
        /// </summary>
        /// <param name="message">The errorcode</param>
        public Error(string message)
        {
            // parse
            Parse(message);
        }
        /// <summary>
        /// Constructor class
        /// </summary>
        /// <param name="number">The errorcode</param>
        /// <param name="text">The error text</param>
        public Error(int number,string text)
        {
            // No parsing and no localization here, so ErrorTextLocalized stays empty and ToString
            // shows this text.
            m_sText = text;
            m_iError = number;
        }

        #endregion

        #region Accessor

        /// <summary>
        /// Get errorcode
        /// </summary>
        public int ErrorCode
        {
            get { return m_iError; }
        }
        /// <summary>
        /// Get errortext
        /// </summary>
        public string ErrorText
        {
            get { return m_sText; }
        }
        /// <summary>
        /// Get localized error text
        /// </summary>
        public string ErrorTextLocalized
        {
            get { return m_sTextLocalized; }
        }

        /// <summary>
        /// Static, so one ResourceManager serves all Error objects; null turns localization off.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            set
            {
                m_oResMan = value;
            }
            get
            {
                return m_oResMan;
            }
        }

        /// <summary>
        /// Error parameterstrings
        /// </summary>
        public string[] ErrorParameters
        {
            // Null unless the parsed text had a '|' part; callers must check before indexing.
            get { return m_arrParameters; }
        }

        #endregion

        #region Parse

        /// <summary>
        /// Parse message to set memberattributes
        /// </summary>
        /// <returns>
        /// true if succeed; otherwise false
        /// </returns>
        public bool Parse(string message)
        {
            // The prefix check throws, but a prefixed string with the wrong shape only returns
            // false below, so callers see both outcomes.
            if (!IsErrorString(message))
            {
                throw new Common.InstrumentException("ERR_ILLEGAL_ERRORSTRING");
            }
            // Example: "ERR 12 : Timeout|5 X" gives errnum "12" and errtext "Timeout|5 X";
            // whitespace around the number and colon is optional.
            Regex regexErrorParsing = new Regex(
                @"ERR\s*(?<errnum>[0-9]+)\s*:\s*(?<errtext>.+)",
                RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);

            // message must match errortemplate
            Match match = regexErrorParsing.Match(message);
            // The fields keep their earlier values here, so a reused instance is not reset on a
            // failed parse.
            if (!match.Success)
            {
                return false;
            }

            // get number
            if (match.Groups["errnum"].Success)
            {
                // get errocode
                m_iError = Convert.ToInt32(match.Groups["errnum"].ToString());

                // get error text
                if (match.Groups["errtext"].Length > 0)
                {
                    string sText = match.Groups["errtext"].ToString();
                    // Only the first '|' matters; any text after a second '|' is dropped.
                    string[] arrText = sText.Split('|');
                    string[] arrParams = null;

                    // get parameters
                    if (arrText.Length > 1)
                    {
                        // Split on single spaces: "5  X" gives "5", "" and "X", so a doubled space
                        // adds an empty parameter that shifts the format indices.
                        arrParams = arrText[1].Split(' ');
                    }

                    // get text 
                    m_sText = arrText[0];

                    // get parameters
                    m_arrParameters = arrParams;

                    // Must run after m_arrParameters is set, because the parameters fill the
                    // placeholders of the resource text.
                    m_sTextLocalized = TryToLocalizeText(ErrorCode, m_arrParameters);
                }
                else
                {
                    m_sText = "";
                    m_sTextLocalized = "";
                }
            }
            else
            {
                // Error not set 
                throw new Common.InstrumentException("ERR_ILLEGAL_ERRORSTRING");
            }

            // message is valid
            return true;
        }

        #endregion

        /// <summary>
        /// Returns "" whenever no localized text can be built, and ToString treats "" as "use the
        /// device text".
        /// </summary>
        private string TryToLocalizeText(int errNo, string[] parameter)
        {
            if (ResourceManager == null)
            {
                return "";
            }

            // Resource keys are zero-padded to three digits: code 7 looks up "ERR007", while 1234
            // looks up "ERR1234".
            string sResId = String.Format("ERR{0:000}", errNo);
            string sText = ResourceManager.GetString(sResId);
            if (String.IsNullOrEmpty(sText))
            {
                return "";
            }

            // Without parameters the resource text is returned as is, so any "{0}" placeholders
            // stay literal.
            if (parameter == null)
            {
                return sText;
            }

            // The resource text's {n} placeholders index the parameters; a placeholder past the
            // last parameter makes String.Format throw FormatException.
            return String.Format(sText, parameter);
        }

        #region Utilities

        /// <summary>
        /// Checks whether the message is an error string
        /// </summary>
        /// <returns>true if the message starts with ERR; otherwise false</returns>
        public static bool IsErrorString(string message)
        {
            // Case-sensitive: "err 1: x" is not an error string. A null message throws here.
            return (message.Length >= 3 && message.Substring(0, 3) == "ERR");
        }

        /// <summary>
        /// Overwrite of ToString. Returns Error as string
        /// </summary>
        /// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            string sText = "";
            // The localized text wins when present; both forms keep the three-digit code, e.g.
            // "ERR012: Timeout".
            if (String.IsNullOrEmpty(m_sTextLocalized))
            {
                sText = String.Format("ERR{0:000}: {1}", m_iError, m_sText);
            }
            else
            {
                sText = String.Format("ERR{0:000}: {1}", m_iError, m_sTextLocalized);
            }

            return sText;
        }

        #endregion
    }

    /// <summary>
    /// Warning object
    /// </summary>
    public class Warning
    {

        #region MemberVariables

        /// <summary>
        /// Separate from Error's static field, so warnings need their own ResourceManager assigned.
        /// </summary>
        static ResourceManager m_oResMan;

        private int m_iWarning = -1;
        private string m_sText = "";
        private string m_sTextLocalized = "";

        private string[] m_arrParameters;

        #endregion

        #region Constructor


        /// <summary>
        /// Constructor class
        /// </summary>
        /// <param name="message">The warningcode</param>
        public Warning(string message)
        {
            // parse
            Parse(message);
        }
        /// <summary>
        /// Constructor class
        /// </summary>
        /// <param name="number">The warning code</param>
        /// <param name="text">The warning text</param>
        public Warning(int number, string text)
        {
            // Bypasses parsing, so WarningTextLocalized stays empty.
            m_sText = text;
            m_iWarning = number;
        }

        #endregion

        #region Accessor

        /// <summary>
        /// Get warningcode
        /// </summary>
        public int WarningCode
        {
            get { return m_iWarning; }
        }
        /// <summary>
        /// Get warningtext
        /// </summary>
        public string WarningText
        {
            get { return m_sText; }
        }
        /// <summary>
        /// Get localized warning text
        /// </summary>
        public string WarningTextLocalized
        {
            get { return m_sTextLocalized; }
        }

        public static ResourceManager ResourceManager
        {
            set
            {
                m_oResMan = value;
            }
            get
            {
                return m_oResMan;
            }
        }

        /// <summary>
        /// Get parameter strings
        /// </summary>
        public string[] WarningParameters
        {
            get { return m_arrParameters; }
        }


        #endregion

        #region Parse

        /// <summary>
        /// Parse message to set memberattributes
        /// </summary>
        /// <returns>
        /// true if succeed; otherwise false
        /// </returns>
        public bool Parse(string message)
        {
            // Throws on a missing "WAR" prefix, but returns false for a prefixed string that does
            // not fit the pattern.
            if (!IsWarningString(message))
            {
                throw new Common.InstrumentException("ERR_ILLEGAL_WARNINGSTRING");
            }
            // Same layout as errors: "WAR 3: Low|A" gives code 3, text "Low" and parameters "A".
            Regex regexWarningParsing = new Regex(
                @"WAR\s*(?<warnum>[0-9]+)\s*:\s*(?<wartext>.+)",
                RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);

            // messages must match warningtemplate
            Match match = regexWarningParsing.Match(message);
            if (!match.Success)
            {
                return false;
            }

            // get number
            if (match.Groups["warnum"].Success)
            {
                // get warningcode
                m_iWarning = Convert.ToInt32(match.Groups["warnum"].ToString());

                // get warning text
                if (match.Groups["wartext"].Length > 0)
                {
                    string sText = match.Groups["wartext"].ToString();
                    string[] arrText = sText.Split('|');
                    string[] arrParams = null;

                    // get parameters
                    if (arrText.Length > 1)
                    {
                        // Only the section after the first '|' becomes parameters, split on single
                        // spaces.
                        arrParams = arrText[1].Split(' ');
                    }

                    // get text 
                    m_sText = arrText[0];

                    // get parameters
                    m_arrParameters = arrParams;

                    // Runs after the parameters are stored so they can fill the resource
                    // placeholders.
                    m_sTextLocalized = TryToLocalizeText(WarningCode, m_arrParameters);
                }
                else
                {
                    m_sText = "";
                    m_sTextLocalized = "";
                }
            }
            else
            {
                // Warning not set 
                throw new Common.InstrumentException("ERR_ILLEGAL_WARNINGSTRING");
            }
            return true;
        }

        #endregion

        private string TryToLocalizeText(int warNo, string[] parameter)
        {
            if (ResourceManager == null)
            {
                return "";
            }

            // Key is "WAR" plus the code padded to three digits, e.g. "WAR003".
            string sResId = String.Format("WAR{0:000}", warNo);
            string sText = ResourceManager.GetString(sResId);
            if (String.IsNullOrEmpty(sText))
            {
                return "";
            }

            if (parameter == null)
            {
                return sText;
            }

            // Too few parameters for the resource placeholders makes String.Format throw.
            return String.Format(sText, parameter);
        }

        #region Utilities

        /// <summary>
        /// Checks whether the message is a warning string
        /// </summary>
        /// <returns>true if the message starts with WAR; otherwise false</returns>
        public static bool IsWarningString(string message)
        {
            // Case-sensitive prefix test; a null message throws.
            return (message.Length >= 3 && message.Substring(0, 3) == "WAR");
        }

        /// <summary>
        /// Overwrite of ToString. Returns Warning as string
        /// </summary>
        /// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            string sText = "";
            if (String.IsNullOrEmpty(m_sTextLocalized))
            {
                sText = String.Format("WAR{0:000}: {1}", m_iWarning, m_sText);
            }
            else
            {
                sText = String.Format("WAR{0:000}: {1}", m_iWarning, m_sTextLocalized);
            }

            return sText;
        }

        #endregion
    }

    /// <summary>
    /// Message object
    /// </summary>
    public class Message
    {

        #region MemberVariables

        /// <summary>
        /// Separate static resource source for messages; null disables localization.
        /// </summary>
        static ResourceManager m_oResMan;

        private int m_iMessageID = -1;
        private string m_sMessage = "";
        private string m_sTextLocalized = "";

        private string[] m_arrParameters;

        #endregion

        #region Constructor


        /// <summary>
        /// Constructor class
        /// </summary>
        /// <param name="message">The messagecode</param>
        public Message(string message)
        {
            // parse
            Parse(message);
        }
        /// <summary>
        /// Constructor class
        /// </summary>
        /// <param name="number">The message code</param>
        /// <param name="text">The message text</param>
        public Message(int number, string text)
        {
            // Stored without localization; ToString shows this text.
            m_sMessage = text;
            m_iMessageID = number;
        }

        #endregion

        #region Accessor

        /// <summary>
        /// Get message id
        /// </summary>
        public int MessageCode
        {
            get { return m_iMessageID; }
        }
        /// <summary>
        /// Get message text
        /// </summary>
        public string MessageText
        {
            get { return m_sMessage; }
        }
        /// <summary>
        /// Get localized message text
        /// </summary>
        public string MessageTextLocalized
        {
            get { return m_sTextLocalized; }
        }

        public static ResourceManager ResourceManager
        {
            set
            {
                m_oResMan = value;
            }
            get
            {
                return m_oResMan;
            }
        }

        #endregion

        #region Parse

        /// <summary>
        /// Parse message to set memberattributes
        /// </summary>
        /// <returns>
        /// true if succeed; otherwise false
        /// </returns>
        public bool Parse(string message)
        {
            // Wrong prefix throws; a wrong shape after the "MSG" prefix returns false.
            if (!IsMessageString(message))
            {
                throw new Common.InstrumentException("ERR_ILLEGAL_MESSAGESTRING");
            }
            Regex regexMessageParsing = new Regex(
                @"MSG\s*(?<msgnum>[0-9]+)\s*:\s*(?<msgtext>.+)",
                RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);

            // messages must match messagetemplate
            Match match = regexMessageParsing.Match(message);
            if (!match.Success)
            {
                return false;
            }

            // get number
            if (match.Groups["msgnum"].Success)
            {
                // get messagecode
                m_iMessageID = Convert.ToInt32(match.Groups["msgnum"].ToString());

                // get message text
                if (match.Groups["msgtext"].Length > 0)
                {
                    string sText = match.Groups["msgtext"].ToString();
                    string[] arrText = sText.Split('|');
                    string[] arrParams = null;

                    // get parameters
                    if (arrText.Length > 1)
                    {
                        // Parameters follow the first '|', separated by single spaces.
                        arrParams = arrText[1].Split(' ');
                    }

                    // get text 
                    m_sMessage = arrText[0];

                    // get parameters
                    m_arrParameters = arrParams;

                    // Must follow the parameter assignment, since the parameters fill the
                    // localized text.
                    m_sTextLocalized = TryToLocalizeText(m_iMessageID, m_arrParameters);
                }
                else
                {
                    m_sMessage = "";
                    m_sTextLocalized = "";
                }
            }
            else
            {
                // Message not set 
                throw new Common.InstrumentException("ERR_ILLEGAL_MESSAGESTRING");
            }

            // message is valid
            return true;
        }

        #endregion

        private string TryToLocalizeText(int errNo, string[] parameter)
        {
            if (ResourceManager == null)
            {
                return "";
            }

            // Key is "MSG" plus the code padded to three digits, e.g. code 42 gives "MSG042".
            string sResId = String.Format("MSG{0:000}", errNo);
            string sText = ResourceManager.GetString(sResId);
            if (String.IsNullOrEmpty(sText))
            {
                return "";
            }

            if (parameter == null)
            {
                return sText;
            }

            // String.Format throws if the resource text refers to more parameters than were sent.
            return String.Format(sText, parameter);
        }

        #region Utilities

        /// <summary>
        /// Checks whether the message is a message string
        /// </summary>
        /// <returns>true if the message starts with MSG; otherwise false</returns>
        public static bool IsMessageString(string message)
        {
            // Case-sensitive prefix test; a null message throws.
            return (message.Length >= 3 && message.Substring(0, 3) == "MSG");
        }

        /// <summary>
        /// Overwrite of ToString. Returns Message as string
        /// </summary>
        /// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            string sText = "";
            // The localized text is preferred; the raw device text is the fallback.
            if (String.IsNullOrEmpty(m_sTextLocalized))
            {
                sText = String.Format("MSG{0:000}: {1}", m_iMessageID, m_sMessage);
            }
            else
            {
                sText = String.Format("MSG{0:000}: {1}", m_iMessageID, m_sTextLocalized);
            }

            return sText;
        }

        #endregion
    }
}
