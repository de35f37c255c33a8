using System;
using System.Collections.Generic;

namespace Garlario.At.Measurement.Server
{
    /// <summary>
    /// List of the messages that parsing, linking and validating a script return.
    /// </summary>
    public class ValidationMessages : List<ValidationMessage>
    {
    }

    /// <summary>
    /// One message of a parse, link or validate pass. The number given with it is an error code
    /// from the validator or the ID of the script item it is about; it is kept as both.
    /// </summary>
    public class ValidationMessage : IValidationMessage
    {
        private readonly ValidationMessageType m_eType;
        private readonly Int32 m_iCode;
        private readonly String m_sText;

        /// <summary>
        /// Creates a message.
        /// </summary>
        /// <param name="eType">Error, warning or info</param>
        /// <param name="iCode">Error code or item ID</param>
        /// <param name="sText">Message text</param>
        public ValidationMessage(ValidationMessageType eType, Int32 iCode, String sText)
        {
            m_eType = eType;
            m_iCode = iCode;
            m_sText = sText;
        }

        public ValidationMessageType Type
        {
            get { return m_eType; }
        }

        public Int32 ID
        {
            get { return m_iCode; }
        }

        public Int32 ErrorCode
        {
            get { return m_iCode; }
        }

        public String ErrorText
        {
            get { return m_sText; }
        }

        public override string ToString()
        {
            return String.Format("{0} {1}: {2}", m_eType, m_iCode, m_sText);
        }
    }

    /// <summary>
    /// Factory of the action objects a script is parsed into.
    /// </summary>
    public interface IActionFactory : IFactory
    {
    }
}
