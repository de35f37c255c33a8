using System;
using System.Runtime.Serialization;
using Garlario.At.Common;

namespace Garlario.At.Instrument.Common.Stacker
{
    /// <summary>
    /// Specialized exception thrown by the Stacker.
    /// </summary>
    public class StackerException : GarlarioException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public StackerException() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message"></param>
        public StackerException(string message) : base(message) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        public StackerException(string message, Exception exception) : base(new ErrorMessage(message), exception) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public StackerException(string message, params object[] args) : base(new ErrorMessage(message, args)) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected StackerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
