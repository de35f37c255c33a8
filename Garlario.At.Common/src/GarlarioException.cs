/*
 * Abstract base exception that keeps its own copy of the message for Message and runs a virtual
 * Log hook from every non-serialization constructor. Most constructors set HResult to -1, while
 * the string-and-code constructor stores the given code instead.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.At.Common
{
    [Serializable()]
    public abstract class GarlarioException : SystemException
    {
        /// <summary>
        /// This constructor leaves HResult as the base class sets it, and ErrorCode reads that
        /// value.
        /// </summary>
        public GarlarioException(ErrorMessage errorMessage)
            : base(errorMessage.ErrorMessageText)
        {
            m_sMessage = errorMessage.ErrorMessageText;
            Log();
        }

        public GarlarioException(ErrorMessage errorMessage, Exception inner)
            : base(errorMessage.ErrorMessageText, inner)
        {
            m_sMessage = errorMessage.ErrorMessageText;
            this.HResult = -1;
            Log();
        }

        public GarlarioException(string message, int errorCode)
            : base(message)
        {
            m_sMessage = message;
            this.HResult = errorCode;
            Log();
        }

        public GarlarioException()
            : base(CommonLocalization.Arg_GarlarioException)
        {
            m_sMessage = CommonLocalization.Arg_GarlarioException;
            this.HResult = -1;
            Log();
        }

        public GarlarioException(string message)
            : base(message)
        {
            m_sMessage = message;
            this.HResult = -1;
            Log();
        }

        /// <summary>
        /// Only the base state is restored here; m_sMessage is not assigned, so Message reads null
        /// on this path.
        /// </summary>
        protected GarlarioException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public virtual int ErrorCode
        {
            get { return this.HResult; }
        }
        public virtual object[] Arguments
        {
            get { return m_sArguments; }
        }

        public override string Message
        {
            get { return m_sMessage; }
        }

        private string m_sMessage = null;
        private object[] m_sArguments = null;

        /// <summary>
        /// Called from the base constructor, so a derived override runs before the derived
        /// constructor body.
        /// </summary>
        protected virtual void Log()
        {
        }
    }

}
