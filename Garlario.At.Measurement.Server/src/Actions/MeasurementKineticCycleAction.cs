using System;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.FileManagement;

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// derived from CycleAction. Overrides Run. Coordinates the calls to the virtual KineticProcedure methods of the argument <see cref="IKineticable"/> interface.
	/// </summary>
	public class MeasurementKineticCycleAction : CycleAction
	{
		/// <summary>
		/// The expected first timestamp.
		/// </summary> 
		private DateTime m_firstLoopTime;
		/// <summary>
		/// flags, whether the m_firstLoopTime is a valid one.
		/// </summary>
		private bool m_firstTimeStampValid;
		/// <summary>
		/// the expected cycle timestamp. 
		/// </summary>
		private DateTime m_cycleLoopTime;
		/// <summary>
		/// flags, whether the m_cycleLoopTime is a valid one.
		/// </summary>
		private bool m_cycleTimeStampValid;
		/// <summary>
		/// Run state of the current run, set by KineticPauseAction and read by the plate movement
		/// handler; it stays null until the first pause, so the plate-in check before a cycle is
		/// skipped on the very first cycle of a run.
		/// </summary>
		private IRunState m_oRunState;		
		/// <summary>
		/// Constructor.
		/// </summary>
		public MeasurementKineticCycleAction() : base() { }
		/// <summary>
		/// Downcasts the base.ScriptBase.
		/// </summary>
		private new MeasurementKinetic ScriptBase
		{
			// Null when the script base is not a MeasurementKinetic; every member that reads
			// ScriptBase.ID or ScriptBase.TimeSpan then throws.
			get { return base.ScriptBase as MeasurementKinetic; }
		}
		/// <summary>
		/// Reads and checks the parameters of the script document. Parses the inner actions.
		/// </summary>
		/// <param name="oParseState"></param>
		/// <param name="oScriptBase"></param>
		public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, MeasurementKinetic oScriptBase)
		{
			ValidationMessages oMessages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, oScriptBase.Actions, classFactory);
				
			// Loop count, duration and duration flag are copied from the script once at parse
			// time; Run may later overwrite m_bUseDuration and m_iMaxLoops for stacker runs.
			m_iMaxLoops = oScriptBase.NrOfLoops;
			m_oDuration = oScriptBase.Duration;
			m_bUseDuration = oScriptBase.UseDuration;
			m_firstTimeStampValid = false;
			m_cycleTimeStampValid = false;
			return oMessages;
		}
		/// <summary>
		/// Runs the inner actions of the document in its Run Method
		/// Throws NotImplementedException.
		/// </summary>
		/// <param name="oState"></param>
		/// <returns></returns>
		public override int Run(IRunState oState)
		{
			// The one-argument Run is not supported for this action; callers must use the overload
			// that takes an IKineticable and an action list.
			throw MeasurementException.InnerExceptionWrapper(new NotImplementedException());
		}

		private void KineticPauseAction(IRunState oState)
		{
			m_oRunState = oState;
			CustomData oKineticPauseRequest = new CustomData();
			oKineticPauseRequest.ID = ScriptBase.ID;
			oKineticPauseRequest.Data.Add("KINETIC.PAUSE", ScriptBase.ID);
			CustomAction oCustomAction = new CustomAction();
			oCustomAction.ID = ScriptBase.ID;
			oCustomAction.Description = "Kinetic pause handler";
			oCustomAction.Data = oKineticPauseRequest;
			ExternalRuntimeState oExtRunState = new ExternalRuntimeState();
			oExtRunState.Action = oCustomAction;
			// The plate movement callback is installed only while the pause notification runs and
			// removed right after, so plate-out and plate-in requests are handled only during the
			// pause.
			IInstrumentCom instCom = oState.Reader as IInstrumentCom;
			if (instCom != null)
				instCom.RequestForPlateMovement =
					new PlateMoveRequest(RequestForPlateMovement);
			oState.ExtActionListeners.NotifyAll(oExtRunState);
			if (instCom != null)
				instCom.RequestForPlateMovement = null;
		}
		/// <summary>
		/// Callback for plate movement requests. Used during Kinetic pause action.
		/// </summary>
		/// <param name="sender">Instrument</param>
		/// <param name="args">Message type</param>
		private void RequestForPlateMovement(
			object sender, MessageEventArgs args)
		{
			RequestForPlateMoveInternal(args);
		}
		/// <summary>
		/// Request for Plate movement handler.
		/// </summary>
		/// <param name="args">Message type</param>
		private void RequestForPlateMoveInternal(MessageEventArgs args)
		{
			// Only the first measurement action of the run state is checked; when it is not a
			// kinetic cycle action, plate movement requests are ignored.
			MeasurementKineticCycleAction o =
				m_oRunState.MeasurementActions[0] as MeasurementKineticCycleAction;
			if (o != null)
			{
				switch(args.MessageType)
				{
						// Need to prepare for plate out
					case InstrumentMessageType.PlateOutPending:
					{
						MeasurementCommon oMC = o.Parent as MeasurementCommon;
						if (oMC != null)
							oMC.PrepareForPlateOut(m_oRunState);
						break;
					}
						// Need to prepare after plate in
					case InstrumentMessageType.PlateInPending:
					{
						MeasurementCommon oMC = o.Parent as MeasurementCommon;
						if (oMC != null)
							oMC.PrepareAfterPlateIn(m_oRunState);
						break;
					}
					default:
						break;
				}
			}
		}
		/// <summary>
		/// Runs the inner actions of the document in its Run Method, with the additional argument <see cref="IKineticable"/> kineticProc.
		/// </summary>
		/// <param name="oState"></param>
		/// <param name="kineticProc">Interface, providing the hook for the Procedure pattern.</param>
		/// <returns></returns>
		public int  Run(IRunState oState, IKineticable kineticProc, IActionList actionList)
		{
			//calculate planed end time
			m_oEndTime = DateTime.Now.Add(m_oDuration);	
			//do not take over variables from last run
			this.ActionRunData.Clear();
			m_firstTimeStampValid = false;
			m_cycleTimeStampValid = false;
			m_firstLoopTime = new DateTime(0);
			if (oState.KineticState != null)
			{
				// In a stacker run the stacker kinetic owns the duration or loop count: the
				// measurement's own values are handed over only when the stacker has none set, and
				// the local duration check is switched off.
				if (oState.KineticState.RunKineticAsStackerKinetic)
				{
					if (m_bUseDuration)
					{
						if (oState.KineticState.Duration == TimeSpan.Zero)
						{
							oState.KineticState.UseDuration = true;
							oState.KineticState.Duration = m_oDuration;
						}
						m_bUseDuration = false;
					}
					else
					{
						if (oState.KineticState.NrOfLoops == 0)
							oState.KineticState.NrOfLoops = m_iMaxLoops;
					}
				}
			}

			bool bSuccess = First();

			#region MEASUREMENT_KINETIC_IN_STACKER_KINETIC
			UpdateCurrentCycle(oState);
			// measurement kinetic in a stacker kinetic
			if (oState.KineticState != null && oState.KineticState.RunKineticAsStackerKinetic)
			{		/// bad reentrance action kinetic in a stacker kinetic
				// On reentry for a later stacker cycle, the timestamps saved by the previous pass
				// are restored so intervals keep counting from the first plate cycle.
				if (CurrentLoop != oState.KineticState.CurrentCycle)
				{
					m_cycleLoopTime = oState.KineticState.CurrentPlateSettings.TimeManagement.CycleLoopTime;
					m_cycleTimeStampValid = oState.KineticState.CurrentPlateSettings.TimeManagement.CycleTimeStampValid;
					m_firstLoopTime = oState.KineticState.CurrentPlateSettings.TimeManagement.FirstLoopTime;
					m_firstTimeStampValid = oState.KineticState.CurrentPlateSettings.TimeManagement.FirstTimeStampValid;
				}
				// Only one cycle is run per stacker pass: with CurrentCycle 2, max loops becomes
				// 3, the loop below skips loops 0 and 1, and the main loop ends after loop 2.
				m_iMaxLoops = oState.KineticState.CurrentCycle + 1;		// nr of loops is determined by stacker action kinetic
				for (;bSuccess;bSuccess = Next())		// Reentrance in Kinetic from stacker environment
				{
					if (CurrentLoop == oState.KineticState.CurrentCycle)
						break;
				}
			}
			#endregion End MEASUREMENT_KINETIC_IN_STACKER_KINETIC

			// Pushed before PrepareKinetic so CYCLE variables resolve to this action while it
			// runs; popped again after TerminateKinetic.
			oState.Cycles.Push(this);

			// Ticker: Prepare Kinetic
			oState.RunTickers.SetTicker(ScriptBase.ID, "KINETIC.PREPARE", RunTickerBase.TickCount);

			kineticProc.PrepareKinetic(oState, actionList);

			// Main kinetic loop
			while (bSuccess)
			{
				// Cleared at each cycle start so OnRunScanRatioReading takes a new cycle timestamp
				// and waits for this cycle's interval.
				m_cycleLoopTime = new DateTime(0);		// reset time stamp
				m_cycleTimeStampValid = false;

				ActivityNotification oEvent = new ActivityNotification(oState.RunGuid);
				oEvent.ID = ScriptBase.ID;
				oEvent.TimeStamp = DateTime.Now;
				oEvent.ActivityDictionary.Add("Cycle_Start", CurrentLoop + 1);
				ITemperature oTemperature2 = oState.Reader.Temperature;
				if (oTemperature2 != null)
					oEvent.ActivityDictionary.Add("Temperature", oTemperature2.GetTemperatureCurrent("PLATE"));
				McsManager.GetMcs().SendMessage(oEvent);

				// If the plate is out we need to save the state now since
				// that is what we will see when we get notified of
				// a plate-in/plate-out request
				IMovementReader oMoveReader = oState.Reader.Movement;
				// Read before PrepareKineticCycle so the state recorded is the one a later
				// plate-in or plate-out request refers to.
				bool bPlateOut = oMoveReader.IsPlateOut();

				// Ticker: Prepare Kinetic Cycle
				oState.RunTickers.SetTicker(ScriptBase.ID, "KINETIC.PREPARE.CYCLE", RunTickerBase.TickCount);
				kineticProc.PrepareKineticCycle(CurrentLoop, oState, actionList);


				if (bPlateOut && m_oRunState != null)
				{
					// Plate is moving, Notify Kinetic to prepare for plate in
					RequestForPlateMoveInternal(
						new MessageEventArgs(
						0, "Plate in before cycle",
						InstrumentMessageType.PlateInPending));
				}


				// Begin of HAMO initiliasiation
				if (actionList.Count > 0)
				{
					// With no path item or reading action this only sets the timestamps and waits
					// for the cycle interval before the cycle runs.
					OnRunScanRatioReading(oState, null, null);
				}
				// End of HAMO initiliasiation


				Logging.Info("Run Kinetic cycle " + CurrentLoop);
				// Ticker: Run Kinetic Cycle
				oState.RunTickers.SetTicker(ScriptBase.ID, "KINETIC.RUN.CYCLE", RunTickerBase.TickCount);
				kineticProc.RunKineticCycle(CurrentLoop, oState, actionList);

				// Ticker: Terminate Kinetic Cycle
				oState.RunTickers.SetTicker(ScriptBase.ID, "KINETIC.TERMINATE.CYCLE", RunTickerBase.TickCount);
				kineticProc.TerminateKineticCycle(CurrentLoop, oState, actionList);

				// Plate movement between cycles is allowed only during this pause notification.
				KineticPauseAction(oState);
				bSuccess = Next();
				UpdateCurrentCycle(oState);
			}

			#region MEASUREMENT_KINETIC_IN_STACKER_KINETIC
			// measurement kinetic in a stacker kinetic
			if (oState.KineticState != null && oState.KineticState.RunKineticAsStackerKinetic)
			{		/// reentrance action in a stacker kinetic
				// Timestamps are saved back into the plate settings so the next stacker pass for
				// this plate can restore them.
				oState.KineticState.CurrentPlateSettings.TimeManagement.CycleLoopTime = m_cycleLoopTime;
				oState.KineticState.CurrentPlateSettings.TimeManagement.CycleTimeStampValid = m_cycleTimeStampValid;
				oState.KineticState.CurrentPlateSettings.TimeManagement.FirstLoopTime = m_firstLoopTime;
				oState.KineticState.CurrentPlateSettings.TimeManagement.FirstTimeStampValid = m_firstTimeStampValid;
			}
			#endregion End MEASUREMENT_KINETIC_IN_STACKER_KINETIC

			oState.RunTickers.SetTicker(ScriptBase.ID, "KINETIC.TERMINATE", RunTickerBase.TickCount);
			kineticProc.TerminateKinetic(oState, actionList);

			//clean up vars
			this.ActionRunData.Clear();

			oState.Cycles.Pop();

			return 0;
		}

		public override void OnPrepareRatioReading(
			IRunState oState, IRatioReadingAction readingAction)
		{
			if (IsFirstLoop == false)
			{
				IRunTicker oTicker =
					oState.RunTickers.GetTicker(readingAction.GetHashCode(),
					"PREPARE.REF");
				// The reference wait aims 3 seconds, plus the last measured PREPARE.REF duration,
				// before the interval point; a duration of 500000 microseconds becomes 5000000
				// ticks, 0.5 seconds.
				const int knPrepareRefTimespan = 3; // seconds
				long lPrepareTicksExtra = oTicker == null ?
					0 : oTicker.DurationMicroSeconds * 10;
				TimeSpan nPrepareRefTimespan =
					new TimeSpan(knPrepareRefTimespan * TimeSpan.TicksPerSecond +
					lPrepareTicksExtra);
				DateTime ts2 = m_firstLoopTime - nPrepareRefTimespan;
				IntervalWait(ScriptBase.ID, oState, ts2, ScriptBase.TimeSpan,
					new TimeSpan(0));
			}
		}

		/// <summary>
		/// This waits for the defined intervals, measured from the first plate
		/// cycle, before allowing the measurement to start. It uses the max
		/// deviation to create a possible window around the defined intervals,
		/// before and after the interval that is eligible for measurement (like goal-posts).
		/// 
		/// </summary>
		/// <param name="oState"></param>
		/// <param name="pathItem"></param>
		/// <param name="readingAction"></param>
		public override void OnRunScanRatioReading(IRunState oState,
			GridPathItem pathItem, IRatioReadingAction readingAction)
		{
			if (IsFirstLoop)
			{ // first cycle
				if (m_firstTimeStampValid == false)
				{
					// 100000 ticks is 10 milliseconds; the first cycle sets the base time that all
					// later intervals count from.
					m_firstLoopTime = DateTime.Now + new TimeSpan(100000);	// "some cycle" from now
					m_firstTimeStampValid = true;
				}
			}
			else // next cycles
			{
                // With a zero interval no wait is done; the check on the valid flag keeps the wait
                // to once per cycle.
                if (ScriptBase.TimeSpan.Ticks > 0 && m_cycleTimeStampValid == false)
				{
					m_cycleLoopTime = DateTime.Now + new TimeSpan(100000);	// "some cycle" from now
					m_cycleTimeStampValid = true;

					// this may lead to a drift in apcspd runs, because the alignment error may stack up
					this.IntervalWait (ScriptBase.ID,
										oState,
										m_firstLoopTime,
										ScriptBase.TimeSpan,
										ScriptBase.MaxDeviation);
				}
			}
		}
	}
}
