/*
 * InstrumentException reports instrument failures with localized messages. The static factories
 * pick an InstrumentLocalization key and an argument array, and the constructors wrap them in an
 * ErrorMessage for the GarlarioException base. One static logger, set through Logger, is shared by
 * every instance. Log writes the plain Message and LogAdvancedInfo writes a fuller text; both do
 * nothing while no logger is set. Both try to lock the logger object for up to two seconds and
 * then write whether or not the lock was taken.
 */
using System;
using System.Runtime.Serialization;
using System.Threading;

using Garlario.At.Common;

namespace Garlario.At.Instrument.Common
{
    /// <summary>
    /// Thrown when errors happened in the instrument.
    /// </summary>
    [Serializable]
    public class InstrumentException : GarlarioException
    {
        #region class fields
        /// <summary>
        /// Static, so one assignment serves every instance on every thread; it stays null, and
        /// logging stays off, until Logger is set.
        /// </summary>
        private static LoggingCommon m_oLogging = null;
        #endregion

        #region class properties
        /// <summary>
        /// Write-only; setting it replaces the logger for all instances, and setting null turns
        /// logging off again.
        /// </summary>
        public static LoggingCommon Logger
        {
            set { m_oLogging = value; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Writes only the Message text, unlike LogAdvancedInfo.
        /// </summary>
        protected override void Log()
        {
            if (m_oLogging == null)
                return;

            // Waits up to 2000 ms; bLocked records whether the lock was taken so the finally block
            // exits only a monitor this thread owns, because Monitor.Exit on an unowned lock
            // throws SynchronizationLockException.
            bool bLocked = Monitor.TryEnter(m_oLogging, 2000);
            try
            {
                m_oLogging.Error(Message);
            }
            finally
            {
                if (bLocked)
                    Monitor.Exit(m_oLogging);
            }
        }

        /// <summary>
        /// Public, so callers choose when to write the longer text that CollectInformations builds
        /// from this whole exception.
        /// </summary>
        public void LogAdvancedInfo()
        {
           if (m_oLogging == null)
              return;

           // Same bounded lock as Log; when the wait times out the write still happens, only
           // without the lock.
           bool bLocked = Monitor.TryEnter(m_oLogging, 2000);
           try
           {
              // The text is built inside the try, so the lock is still released if GetMessageText
              // throws.
              string sMessage = CollectInformations.GetMessageText(this);
              m_oLogging.Error(sMessage);
           }
           finally
           {
              if (bLocked)
                 Monitor.Exit(m_oLogging);
           }
        }
            
        /// <summary>
        /// Initializes a new instance of the <see cref="Garlario.At.Instrument.Common.InstrumentException"/> class.
        /// </summary>
        /// <param name="message">Error message from <see cref="T:Garlario.At.Instrument.Common.InstrumentLocalization"/></param>
        /// <param name="exception">Occured exception</param>
        public InstrumentException(string message, Exception exception)
            : base(new ErrorMessage(InstrumentLocalization.ResourceManager, message), exception)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Garlario.At.Instrument.Common.InstrumentException"/> class.
        /// </summary>
        /// <param name='message'>Error message from <see cref="T:Garlario.At.Instrument.Common.InstrumentLocalization"/> </param>
        /// <param name="args">Additional arguments for <see cref="T:Garlario.At.Instrument.Common.InstrumentLocalization"/></param>
        public InstrumentException(string message, params object[] args)
            : base(new ErrorMessage(InstrumentLocalization.ResourceManager, message, args))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Garlario.At.Instrument.Common.InstrumentException"/> class.
        /// </summary>
        /// <param name='message'>Error message from <see cref="T:Garlario.At.Instrument.Common.InstrumentLocalization"/> </param>
        public InstrumentException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="InstrumentException"/> 
        /// class.
        /// </summary>
        /// <param name="info">
        /// The <see cref="System.Runtime.Serialization.SerializationInfo"/> 
        /// that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="System.Runtime.Serialization.StreamingContext"/> 
        /// that contains contextual information about the source or destination.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The <paramref name="info"/> 
        /// parameter is null.
        /// </exception>
        /// <exception cref="System.Runtime.Serialization.SerializationException">
        /// The class name is null or <see cref="System.Exception.HResult"/> is zero (0).
        /// </exception>
        protected InstrumentException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Static factory methods
        /// <summary>
        /// The second string makes this bind to the params overload, so the message is built with a
        /// one-element argument array.
        /// </summary>
        public static InstrumentException ChecksumError()
        {
            return new InstrumentException(InstrumentLocalization.ERR_CHECKSUM_ERROR, string.Empty);
        }

        /// <summary>
        /// A two-element object[] is passed as the params array itself, not wrapped, so the key
        /// receives cmd as argument 0 and errMsg as argument 1.
        /// </summary>
        public static InstrumentException DeviceError(string cmd, string errMsg)
        {
            object[] objParams = { cmd, errMsg };
            return new InstrumentException(InstrumentLocalization.ERR_DEVICE_ERROR, objParams);
        }

        /// <summary>
        /// Uses the same key as the two-argument overload but appends addInfo as argument 2.
        /// </summary>
        public static InstrumentException DeviceError(string cmd, string errMsg, string addInfo)
        {
            object[] objParams = { cmd, errMsg, addInfo };
            return new InstrumentException(InstrumentLocalization.ERR_DEVICE_ERROR, objParams);
        }

        /// <summary>
        /// maxTime is boxed into the array and formatted by the message as argument 1.
        /// </summary>
        public static InstrumentException TimeoutError(string cmd, int maxTime)
        {
            object[] objParams = { cmd, maxTime };
            return new InstrumentException(InstrumentLocalization.ERR_COMMAND_TIMEOUT, objParams);
        }

        /// <summary>
        /// The parameter name is the only format argument.
        /// </summary>
        public static InstrumentException ParameterIndexOutOfRangeError(string paramName)
        {
            object[] objParams = { paramName };
            return new InstrumentException(InstrumentLocalization.ERR_PARAMETER_INDEX_OUTOFRANGE, objParams);
        }

        /// <summary>
        /// Like the index error, the only argument is the parameter name, under the format key.
        /// </summary>
        public static InstrumentException ParameterFormatError(string paramName)
        {
            object[] objParams = { paramName };
            return new InstrumentException(InstrumentLocalization.ERR_PARAMETER_FORMAT, objParams);
        }

        /// <summary>
        /// ret is the received text, passed unchanged after the command name.
        /// </summary>
        public static InstrumentException ReturnedStringFormatError(string cmd, string ret)
        {
            object[] objParams = { cmd, ret };
            return new InstrumentException(InstrumentLocalization.ERR_RECEIVEDSTRING_FORMAT, objParams);
        }

        /// <summary>
        /// Same argument shape as ReturnedStringFormatError, but under the received-state key.
        /// </summary>
        public static InstrumentException ReturnedStateError(string cmd, string ret)
        {
            object[] objParams = { cmd, ret };
            return new InstrumentException(InstrumentLocalization.ERR_RECEIVEDSTATE, objParams);
        }

        /// <summary>
        /// Only the parameter name is passed; the binary data itself is not part of the message.
        /// </summary>
        public static InstrumentException ReturnedBinaryDataFormatError(string paramName)
        {
            object[] objParams = { paramName };
            return new InstrumentException(InstrumentLocalization.ERR_RECEIVEDBINARYDATA_FORMAT, objParams);
        }

        /// <summary>
        /// Two arguments: the command, then the missing parameter name.
        /// </summary>
        public static InstrumentException MissingCalculationParameterError(string cmd, string paramName)
        {
            object[] objParams = { cmd, paramName };
            return new InstrumentException(InstrumentLocalization.ERR_MISSING_CALCULATION_PARAMETER, objParams);
        }

        /// <summary>
        /// The function name is the only argument.
        /// </summary>
        public static InstrumentException UnsupportedDriverFunction(string functionName)
        {
            object[] objParams = { functionName };
            return new InstrumentException(InstrumentLocalization.ERR_UNSUPPORTED_DRIVERFUNCTION, objParams);
        }

        /// <summary>
        /// Each of the module-based factories passes just the module name.
        /// </summary>
        public static InstrumentException UserDefinedMemoryChecksumInvalid(string moduleName)
        {
            object[] objParams = { moduleName };
            return new InstrumentException(InstrumentLocalization.ERR_USER_DEFINED_MEMORY_CHECKSUM, objParams);
        }

        /// <summary>
        /// Built like UserDefinedMemoryChecksumInvalid, but under the invalid version number key.
        /// </summary>
        public static InstrumentException VersionNumberInvalid(string moduleName)
        {
            object[] objParams = { moduleName };
            return new InstrumentException(InstrumentLocalization.ERR_INVALID_VERSION_NR, objParams);
        }

        /// <summary>
        /// Built the same way under the module-not-available key.
        /// </summary>
        public static InstrumentException ModuleNotAvailable(string moduleName)
        {
            object[] objParams = { moduleName };
            return new InstrumentException(InstrumentLocalization.ERR_MODULE_NOT_AVAILABLE, objParams);
        }

        /// <summary>
        /// The data name is the only argument.
        /// </summary>
        public static InstrumentException DataNotFound(string dataName)
        {
            object[] objParams = { dataName };
            return new InstrumentException(InstrumentLocalization.ERR_DATA_NOT_FOUND, objParams);
        }
        /// <summary>
        /// reasonInfo is passed as free text under the driver exception key.
        /// </summary>
        public static InstrumentException DriverException(string reasonInfo)
        {
            object[] objParams = { reasonInfo };
            return new InstrumentException(InstrumentLocalization.ERR_DRIVER_EXCEPTION, objParams);
        }

        /// <summary>
        /// One key covers both a CRC mismatch and a version mismatch, so the message cannot tell
        /// which one occurred.
        /// </summary>
        public static InstrumentException WrongCRCOrVersion(string module)
        {
            object[] objParams = { module };
            return new InstrumentException(InstrumentLocalization.ERR_WRONG_CRC_OR_VERSION, objParams);
        }

        /// <summary>
        /// The parameter text is the only argument to the G-factor message.
        /// </summary>
        public static InstrumentException CannotCalculateGFactor(string parameter)
        {
            object[] objParams = { parameter };
            return new InstrumentException(InstrumentLocalization.ERR_CANNOT_CALCULATE_GFACTOR, objParams);
        }
        #endregion
    }
}
