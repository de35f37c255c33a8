#region Usings

using System;
using System.Threading;

using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Server;


#endregion

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// An action for executing shake command.
	/// </summary>
    public class ShakingAction : Action, IAction 
	{

		#region constructor
		
		/// <summary>
		/// Constructs a <see cref="ShakingAction"/>.
		/// </summary>
		public ShakingAction()
		{
		}
		#endregion


		/// <summary>
		/// Returns the script base as <see cref="Shaking"/>.
		/// </summary>
		private new Garlario.At.DocumentManagement.Shaking ScriptBase
		{
			// Null when the script base is not a Shaking element, in which case every property and
			// Run throw.
			get { return base.ScriptBase as Garlario.At.DocumentManagement.Shaking; }
		}
        /// <summary>
        /// Retreives shaking timespan
        /// </summary>
        public TimeSpan TimeSpan
		{
            get { return ScriptBase.Time; }
		}

        /// <summary>
        /// Retreives shaking settle timespan
        /// </summary>
        public TimeSpan SettleTimeSpan
        {
            get { return ScriptBase.SettleTimeSpan; }
        }

        /// <summary>
        /// Retreives shaking deviation
        /// </summary>
        public TimeSpan MaxDeviation
        {
            get { return ScriptBase.MaxDeviation; }
        }

        /// <summary>
        /// Retrieves shaking mode
        /// </summary>
		public DocumentManagement.ShakingMode Mode
		{
			get { return ScriptBase.Mode; }
		}

        /// <summary>
        /// Retreives shaking timespan
        /// </summary>
        public TimeSpan Time
		{
			get { return ScriptBase.Time; }
		}

        /// <summary>
        /// Retreives shaking frequency
        /// </summary>
        public int Frequency
		{
			get { return ScriptBase.Frequency; }
		}

        /// <summary>
        /// Retreives shaking amplitude
        /// </summary>
        public int Amplitude
		{
			get { return ScriptBase.Amplitude; }
		}


		/// <summary>
		/// Parses shaking command.
		/// </summary>
		/// <param name="oParseState">The <c>IParseState</c> parse state.</param>
		/// <param name="oParsingParent">The parsing parent.</param>
		/// <param name="oParent">The parent.</param>
		/// <param name="classFactory">The class factory.</param>
		/// <param name="oScriptBase">The script base.</param>
		/// <returns>The validation messages.</returns>
		public new ValidationMessages Parse(
			IParseState oParseState, IAction oParsingParent, IAction oParent,
			IFactory classFactory,
			DocumentManagement.Shaking oScriptBase)
		{
			ValidationMessages oValidationMessages = base.Parse(oParseState, oParsingParent,
				oParent, oScriptBase,  classFactory);
			return oValidationMessages;
		}


		/// <summary>
		/// Executes a shake command.
		/// </summary>
		/// <param name="oState">The <c>IRunState</c> state information.</param>
		/// <returns>The return code.</returns>
		public override int Run(IRunState oState)
		{
            ActivityNotification activityNotification;

			String strText = String.Format("Start shaking with Mode={0} for Time={1}", ScriptBase.Mode.ToString().ToUpper(), ScriptBase.Time.ToString());

			Logging.Info(strText);

            //Create the activity notification for the run
            activityNotification = new ActivityNotification(oState.RunGuid);

            //Updating the activity notification
            activityNotification.ID = ScriptBase.ID;
			activityNotification.TimeStamp = DateTime.Now;
            activityNotification.ActivityDictionary.Add("Shaking", ScriptBase.Time);

            //Sending the notification
            McsManager.GetMcs().SendMessage(activityNotification);

			IMovementReader oMovementReader = oState.Reader.Movement;
            //move the plate to the shaking position if it is out
            if(oMovementReader.IsPlateOut())
       		{
				// The plate is moved to the shaking position only when it is out; "MTP" is passed
				// to the reader unchanged.
				oMovementReader.ShakingPosition("MTP");
            }

  			IShaking oReader = oState.Reader.Shaking;
            // The reader takes whole seconds, so the fraction is dropped: 90.7 s is sent as 90 and
            // 0.5 s as 0.
            oReader.SetShakingTime((int)(ScriptBase.Time.Ticks / TimeSpan.TicksPerSecond));
            oReader.SetShakingAmplitude(ScriptBase.Amplitude);
            // A frequency of zero or less leaves the reader's current frequency setting unchanged.
            if (ScriptBase.Frequency > 0)
            {
                oReader.SetShakingFrequency(ScriptBase.Frequency);
            }
            // The mode enum name is sent in upper case, for example Orbital becomes "ORBITAL".
            oReader.SetShakingMode(ScriptBase.Mode.ToString().ToUpper());

			// Starting the shake does not wait for the shake time to run out; only the settle time
			// is waited on below.
			oReader.ShakingStart();

            // Only a positive settle time blocks the thread; a zero settle time returns at once.
            if (ScriptBase.SettleTimeSpan.Ticks > 0)
            {
                if (Logging.Log.IsDebugEnabled)
                {
                    strText = String.Format("Wait Shaking settleTime={0}", ScriptBase.SettleTimeSpan.ToString());
                    Logging.Debug(strText);
                }

                if (ScriptBase.SettleTimeSpan.TotalMilliseconds > 0)
                {
                    // Ticks / 1e4 gives milliseconds; 2.5 s is 25,000,000 ticks, which is 2500 ms.
                    Thread.Sleep((int)(ScriptBase.SettleTimeSpan.Ticks / 1e4));
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine(ScriptBase.SettleTimeSpan.TotalMilliseconds);
                    Logging.Debug("Shaking action: Settle Time < 0");
                }
            }
            
			if (Logging.Log.IsDebugEnabled)
			{
				Logging.Debug("Finished shaking");
            }
            return 0;
        }

	}
}
