using System;
using System.Runtime.Serialization;
using System.Resources;

using Garlario.At.Common;

namespace Garlario.At.Measurement.Common
{
    /// <summary>
    /// Specific exception class for Measurement related exceptions
    /// </summary>
    public class MeasurementException : GarlarioException
    {
        /// <summary>
        /// Default c'tor
        /// </summary>
        public MeasurementException()
            : base()
        {}

        /// <summary>
        /// c'tor with message
        /// </summary>
        /// <param name="message">Exception message</param>
        public MeasurementException(string message)
            : base(message)
        {}

        /// <summary>
        /// c'tor with message
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="exception">inner exception (original exception)</param>
        public MeasurementException(string message, Exception exception)
            : base(new ErrorMessage(MeasurementLocalization.ResourceManager, message), exception)
        { }

        /// <summary>
        /// c'tor with message
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="args">list of additional argument</param>
        public MeasurementException(string message, params object[] args)
            : base(new ErrorMessage(MeasurementLocalization.ResourceManager, message, args))
        { }

        /// <summary>
        /// c'tor for serialize
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected MeasurementException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }


        /// <summary>
        /// Provide mechanism to translate text of error messages
        /// </summary>
        public static ResourceManager ResourceManager
        {
            // Returns the same resource manager the constructors pass to ErrorMessage, so callers
            // translate with the same resources.
            get { return MeasurementLocalization.ResourceManager; }
        }

        /// <summary>
        /// to log logs
        /// </summary>
        public static LoggingCommon Logger
        { 
            // Write-only and static, so one logger serves every MeasurementException. Setting a
            // new value redirects all later logging, and setting null turns logging off.
            set 
            { 
                m_oLogging = value; 
            } 
        }

        /// <summary>
        /// log handling
        /// </summary>
        protected override void Log()
        {
            // Nothing is logged until the static Logger has been set.
            if (m_oLogging == null) return;
            // TryEnter waits at most two seconds for another thread logging through the same
            // shared logger. The lock keeps each message and its advanced information together as
            // adjacent entries.
            bool bLocked = System.Threading.Monitor.TryEnter(m_oLogging, 2000);
            try
            {
                m_oLogging.Error(Message);
                // Takes the same monitor again from this thread. Monitor is reentrant, so this call
                // does not block on the lock already held here.
                LogAdvancedInfo();
            }
            finally
            {
                if (bLocked) System.Threading.Monitor.Exit(m_oLogging);
            }

        }

        /// <summary>
        /// log advanced handling
        /// </summary>
        public void LogAdvancedInfo()
        {
            if (m_oLogging == null) return;
            // Locked separately because this method is public and can be called without going
            // through Log.
            bool bLocked = System.Threading.Monitor.TryEnter(m_oLogging, 2000);
            try
            {
                // Builds the extended diagnostic text for this exception. It is logged as a second
                // Error entry after the message.
                string sAdvanced = CollectInformations.GetMessageText(this);
                m_oLogging.Error(sAdvanced);
            }
            finally
            {
                if (bLocked) System.Threading.Monitor.Exit(m_oLogging);
            }

        }
        #region Exception factories
        /// <summary>
        /// Factory that wraps server based exceptions into a MeasurementException.
        /// </summary>
        /// <param name="inner"></param>
        /// <returns></returns>
        public static MeasurementException InnerExceptionWrapper(Exception inner)
        {
            // Passing an Exception selects the inner-exception constructor rather than the params
            // overload, so the original exception is kept as InnerException.
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_INNEREXCEPTIONWRAPPER, inner);
            return exception;
        }

        /// <summary>
        /// Factory that creates a MeasurementException in the case of an integer or
        /// float parse operation that failed because the string input was out of range.
        /// </summary>
        /// <param name="iValue"></param>
        /// <returns></returns>
        public static MeasurementException ValueOutOfRange(int iValue)
        {

            // The boxed value is put into an array that binds directly as the params argument of
            // the constructor.
            object[] oArg0 = new Object[] { iValue };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_VALUE_OUT_RANGE, oArg0);
            return exception;
        }

        /// <summary>
        /// Creates the exception when an external action was aborted. oReturn is what the external
        /// listener returned, and it may be null.
        /// </summary>
        public static MeasurementException ExternalActionAbort(object oReturn)
        {

            // A null return object is replaced by fixed text, so the message argument is never
            // null.
            object[] oArg0 = new Object[] { oReturn != null ? oReturn.ToString() : "No external listener return object" };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_EXTERNALACTION_ABORT, oArg0);
            return exception;
        }



        /// <summary>
        /// Factory that creates a MeasurementException for the case that a parameter is out
        /// of range.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static MeasurementException ParameterOutOfRange(string parameter)
        {

            object[] oArg0 = new Object[] { parameter };
            // Shares its message key with ValueOutOfRange, so both read the same, with the
            // parameter name as the argument.
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_VALUE_OUT_RANGE, oArg0);
            return exception;
        }
        /// <summary>
        /// Factory that creates the exception in the case of a measurement kinetic timeout that occurs
        /// because the specified kinetic duration was violated.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static MeasurementException MeasurementKineticTimeout(string parameter)
        {

            object[] oArg0 = new Object[] { parameter };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_KINETICTIMEOUT, oArg0);
            return exception;
        }

        /// <summary>
        /// Factory that creates the exception in the case of an exception, that needed to measurement result
        /// and wasn't calculated 
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static MeasurementException MissingMeasurementResult(string parameter)
        {

            object[] oArg0 = new Object[] { parameter };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_MISSING_MEASUREMENT_RESULT, oArg0);
            return exception;
        }

        /// <summary>
        /// Factory that creates the exception in the case of an exception, that gain factor cannot be calculated
        /// </summary>
        /// <returns></returns>
        public static MeasurementException CannotCalculateGain()
        {


            // An empty argument array still selects the ErrorMessage constructor, but with no
            // arguments to format.
            object[] oArg0 = new Object[] {  };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_CANNOT_CALCULATE_GAIN, oArg0);
            return exception;
        }
        /// <summary>
        /// Factory that creates the exception in the case of an exception, that gain factor cannot be calculated
        /// </summary>
        /// <returns></returns>
        public static MeasurementException CannotCalculateGFactor(string parameter)
        {

            object[] oArg0 = new Object[] { parameter };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_CANNOT_CALCULATE_GFACTOR, oArg0);
            return exception;
        }
        /// <summary>
        /// Factory that creates the exception in the case of an exception, that Z position cannot be calculated
        /// </summary>
        /// <returns></returns>
        public static MeasurementException CannotCalculateZPosition(string parameter)
        {

            object[] oArg0 = new Object[] { parameter };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_CANNOT_CALCULATE_ZPOSITION, oArg0);
            return exception;
        }


        /// <summary>
        /// Factory that creates the exception in the case of an exception, that needed to 
        /// proper run of measurement and wasn't set 
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static MeasurementException MissingMeasurementParameter(string parameter)
        {

            object[] oArg0 = new Object[] { parameter };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_MISSING_MEASUREMENT_PARAMETER, oArg0);
            return exception;
        }

        /// <summary>
        /// Exception if scan data are invalid
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static MeasurementException InvalidScanData(string parameter)
        {
            // Uses the plain-string constructor, so the text is not wrapped in an ErrorMessage.
            // The scan detail goes into Data instead of the message. Data.Add throws on a
            // duplicate key, which cannot happen on this fresh instance.
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_INVALID_SCAN_DATA);
            exception.Data.Add("AdvancedInformation. <Invalid Scan Data>", parameter);
            return exception;
        }

        /// <summary>
        /// Exception if scan data minus invalid reference scan data are invalid
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static MeasurementException InvalidScanData(string reason, string parameter)
        {
            // The localized text is joined to the reason with a single space. For example, a
            // reason of "reference" gives the resource text followed by " reference". The combined
            // string then goes through the plain-string constructor.
            string strError =  MeasurementLocalization.ERR_INVALID_SCAN_DATA; 
            strError += " " + reason;
            MeasurementException exception = new MeasurementException(strError);
            exception.Data.Add("AdvancedInformation. <Invalid Scan Data>", parameter);
            return exception;
        }


        /// <summary>
        /// Exception if gfactor  scan data are invalid
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static MeasurementException InvalidGFactorScanData(string parameter)
        {
            // The key differs from the one InvalidScanData uses, so both details can sit in logs
            // without being confused.
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_INVALID_GFACTOR_SCAN_DATA);
            exception.Data.Add("AdvancedInformation.Invalid GFactor Scan Data", parameter);
            return exception;
        }
        /// <summary>
        /// Exception if prepare data phase failed
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static MeasurementException PrepareData(string parameter)
        {

            // The message is built with no arguments, so the parameter passed to this factory does
            // not appear in it.
            object[] oArg0 = new Object[] { };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_PREPARE_DATA, oArg0);
            return exception;
        }
        /// <summary>
        /// Factory that creates the exception in the case of a measurement temperature timeout that occurs
        /// because the temperature was out of specified range between specified timespan during the measurement.
        /// </summary>
        /// <param name="minTemperature"></param>
        /// <param name="maxTemperature"></param>
        /// <param name="timeSpan"></param>
        /// <returns></returns>
        public static MeasurementException MeasurementTemperatureTimeout(int minTemperature, int maxTemperature, TimeSpan timeSpan)
        {

            // Arguments are passed in this order. Reordering them changes which value each
            // position in the message receives.
            object[] oArg0 = new Object[] { minTemperature, maxTemperature, timeSpan };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_TEMPERATURETIMEOUT, oArg0);
            return exception;
        }

        /// <summary>
        /// Factory that creates the exception in the case of an exception performing
        /// an abort.
        /// </summary>
        /// <param name="inner"></param>
        /// <returns></returns>
        public static MeasurementException MeasurementAbortException(Exception inner)
        {

            // As with InnerExceptionWrapper, the Exception argument binds to the inner-exception
            // constructor, which keeps the failure from the abort attempt.
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_MEASUREMENTABORT_ERROR, inner);
            return exception;
        }

        /// <summary>
        /// Factory that creates the exception in case a variable is unknown.
        /// </summary>
        /// <param name="variableName"></param>
        /// <returns></returns>
        public static MeasurementException UnknownVariable(string variableName)
        {

            object[] oArg0 = new Object[] { variableName };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_UNKNOWN_VARIABLE, oArg0);
            return exception;
        }

        /// <summary>
        /// Factory that creates the exception in case one of the measurement instruments is
        /// not available (e.g. when trying to set a property).
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        public static MeasurementException ModuleNotAvailable(string moduleName)
        {

            object[] oArg0 = new Object[] { moduleName };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_MODULE_NOT_AVAILABLE, oArg0);
            return exception;
        }

        /// <summary>
        /// Factory that creates the exception in case of an unspecified run time error that
        /// occurs in the measurement server.
        /// </summary>
        /// <param name="runtimeError"></param>
        /// <returns></returns>
        public static MeasurementException MeasurementServerRuntimeError(string runtimeError)
        {

            object[] oArg0 = new Object[] { runtimeError };
            MeasurementException exception = new MeasurementException(MeasurementLocalization.ERR_INTERNAL_RUNTIME_ERROR, oArg0);
            return exception;
        }
        #endregion

        #region Static data

        /// <summary>
        /// to logging
        /// </summary>
        static private LoggingCommon m_oLogging = null; 

        #endregion
    }
}
