/*
 * Switches a reader temperature module on or off according to the script node. Run first reports
 * the node's temperature value as an activity notification. On ON it sets the module's target and
 * switches the module on; on OFF it switches the module off.
 */
namespace Garlario.At.Measurement.Server.Actions
{
    #region using

    using System.Diagnostics;
    using Garlario.At.DocumentManagement;
    using Garlario.At.Measurement.Common;
    using Garlario.At.Instrument.Common.Reader;
    using Garlario.At.Common.Results;

    #endregion

    public class TemperatureAction : Action
    {
        #region  Conctructors
        public TemperatureAction()
        {
        }
        #endregion

        #region Propeties
        private new Temperature ScriptBase
        {
            get { return base.ScriptBase as Temperature; }
        }

        #endregion


        /// <summary>
        /// Only the base parsing applies; this action has no children.
        /// </summary>
        public ValidationMessages Parse(IParseState oParseState,
                                        IAction oParsingParent,
                                        IAction oParent,
                                        IFactory classFactory,
                                        Temperature oScriptBase)
        {
            ValidationMessages oValidation = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            return oValidation;
        }

        #region publics

        public override int Run(IRunState oState)
        {
            // Hole das Interface
            ITemperature oTemperature = oState.Reader.Temperature;

            // The notification is sent before the switch value is checked, so it goes out even
            // when Run then throws for an unknown value.
            ActivityNotification activityNotification = new ActivityNotification(oState.RunGuid);
            activityNotification.ID = this.ScriptBase.ID;
            activityNotification.TimeStamp = System.DateTime.Now;
            activityNotification.ActivityDictionary.Add("Temperature", this.ScriptBase.Value);
            McsManager.GetMcs().SendMessage(activityNotification);

            // Upper-casing makes the match case-insensitive, so "on" and "On" both select the
            // first case.
            switch (ScriptBase.Switch.ToUpper())
            {
                // switch on the module and set temperature(s)
                case "ON": 
                {
                    // The target is set before the module is switched on.
                    oTemperature.SetTemperatureTarget((ScriptBase.Module), ScriptBase.Value);
                    oTemperature.TemperatureOn((ScriptBase.Module));
                } break;
    	
                // switch off the module and all temperatures of this module
                case "OFF": 
                {
                    oTemperature.TemperatureOff((ScriptBase.Module));
                } break;
    	
                default: 
                {
                    // Any other switch text, including an empty one, fails the run with a
                    // parameter error.
                    throw MeasurementException.ParameterOutOfRange("Temperature Switch");
                }
            }

            return 0;
        }

        #endregion
    }
}
