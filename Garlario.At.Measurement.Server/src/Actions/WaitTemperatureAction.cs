/*
 * Holds a run until the reader's temperature for the scripted module lies inclusively between the
 * script's minimum and maximum, or throws once the maximum wait time has passed. Run announces the
 * wait through an activity notification, returns at once if the temperature is already in range,
 * and otherwise moves to the module's heating position and polls every 500 ms.
 */
#region Using directives

using System;
using Garlario.At.DocumentManagement;
using System.Xml.Schema;
using Garlario.At.Measurement.Server;
using Garlario.At.Common;
using System.Threading;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Measurement.Common;
using Garlario.At.Common.Results;

#endregion

namespace Garlario.At.Measurement.Server.Actions
{
    public class WaitTemperatureAction : Action, IAction
    {
        #region Constructor

        public WaitTemperatureAction()
        {

        }

        #endregion Constructor

        /// <summary>
        /// Typed view of the base script object; it is null if that object is not a
        /// WaitTemperature.
        /// </summary>
        private WaitTemperature ScriptBase
        {
            get
            {
                return base.ScriptBase as WaitTemperature;
            }
        }


        #region IAction Members

        /// <summary>
        /// Passes the typed script object on to the base Parse and returns its messages unchanged.
        /// </summary>
        public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, Garlario.At.DocumentManagement.WaitTemperature oScriptBase)
        {
            ValidationMessages oMessages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            return oMessages;
        }

        public override int Run(IRunState oState)
        {
            ITemperature temperature = oState.Reader.Temperature;
            if (temperature == null)
            {
                throw MeasurementException.ModuleNotAvailable("Temperature");
            }
            Logging.Info("Wait for temperature " + ScriptBase.MinTemperature + "~" + ScriptBase.MaxTemperature + " (Timeout after =" + ScriptBase.MaxWaitTimeSpan + ")");

            ActivityNotification oActivityNotification = new ActivityNotification(oState.RunGuid);
            oActivityNotification.ID = ScriptBase.ID;
            oActivityNotification.TimeStamp = DateTime.Now;
            this.Logging.Debug("Wait for temperature: TimeSpan before start: " + oActivityNotification.TimeStamp);
            // The midpoint of the limits is reported as the target, e.g. limits 30 and 40 give 35.
            oActivityNotification.ActivityDictionary.Add("Temperature_Wait", (ScriptBase.MinTemperature + ScriptBase.MaxTemperature) / 2);
            oActivityNotification.ActivityDictionary.Add("minTemperature", ScriptBase.MinTemperature);
            oActivityNotification.ActivityDictionary.Add("maxTemperature", ScriptBase.MaxTemperature);
            oActivityNotification.ActivityDictionary.Add("maxTimeSpan", ScriptBase.MaxWaitTimeSpan);
            oActivityNotification.ActivityDictionary.Add("temperature", temperature.GetTemperatureCurrent(ScriptBase.Module));
            McsManager.GetMcs().SendMessage(oActivityNotification);

            // Converts the wait span to milliseconds: 5 minutes is 3,000,000,000 ticks divided by
            // 10,000, which gives 300,000 ms.
            TimeoutTicker oTicker = new TimeoutTicker(ScriptBase.MaxWaitTimeSpan.Ticks / TimeSpan.TicksPerMillisecond);
            this.Logging.Debug("Wait for temperature: Ticker before start: " + oTicker.Current);
            // Timing starts before the first reading, so moving to the heating position also
            // counts against the timeout.
            oTicker.Start();

            int iTemp = temperature.GetTemperatureCurrent(ScriptBase.Module);
            if (iTemp >= ScriptBase.MinTemperature && iTemp <= ScriptBase.MaxTemperature)
            {
                return 0;
            }
            IMovementReader oMovement = oState.Reader.Movement;
            // Only "PLATE" and "CUVETTE" are accepted; any other module throws here, after the
            // notification has been sent.
            switch (ScriptBase.Module)
            {
                case "PLATE":
                    oMovement.HeatingPosition("MTP");
                    break;
                case "CUVETTE":
                    oMovement.HeatingPosition("CUV");
                    break;
                default:
                    throw MeasurementException.ParameterOutOfRange("Module");
            }

            int counter = 1;
            // A do-while loop samples at least once after a 500 ms sleep. The timeout is checked
            // only after each sample, so the wait can run about 500 ms past the limit.
            do
            {
                this.Logging.Debug("Wait for temperature: " + counter + " Cycle:" + oTicker.Current + " ");
                Thread.Sleep(500);
                iTemp = temperature.GetTemperatureCurrent(ScriptBase.Module);
                if (iTemp >= ScriptBase.MinTemperature && iTemp <= ScriptBase.MaxTemperature)
                {
                    return 0;
                }
            }
            while (!oTicker.IsTimeout());

            throw MeasurementException.MeasurementTemperatureTimeout(ScriptBase.MinTemperature, ScriptBase.MaxTemperature, ScriptBase.MaxWaitTimeSpan);
        }


        #endregion
    }
}
