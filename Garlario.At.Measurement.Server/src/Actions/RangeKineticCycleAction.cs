// System
using System;
using System.Collections.Generic;

using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Server;

namespace Garlario.At.Measurement.Server.Actions
{
    /// <summary>
    /// This class iterates the child action as long as specified in the definition
    /// </summary>
	public class RangeKineticCycleAction : CycleAction
    {
        /// <summary>
        /// Reference time for the interval waits between cycles. DateTime.MinValue means it is not
        /// set yet. It is set on the first action of the first loop, restored from the plate
        /// settings when a stacker kinetic resumes past its first cycle, and written back to those
        /// settings at the end of Run.
        /// </summary>
        private DateTime m_firstLoopTime = DateTime.MinValue;

        /// <summary>
        /// The cast uses `as`, so any script base that is not a MeasurementKinetic gives null here,
        /// and every ScriptBase.ID or ScriptBase.Actions access below would then throw
        /// NullReferenceException.
        /// </summary>
        MeasurementKinetic ScriptBase
        {
            get { return base.ScriptBase as MeasurementKinetic; }
        }

        public RangeKineticCycleAction()
        {
        }

        /// <summary>
        /// Implementation of IAction.Parse.
        /// Parses the creator generated XML structure and validates the values to set them into member variables.
        /// </summary>
        public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, MeasurementKinetic oScriptBase)
        {
            // The base parse runs first. The loop count, the duration and the duration flag are
            // then copied from the kinetic definition into fields, because Run later adjusts
            // m_iMaxLoops and m_bUseDuration for each plate.
            ValidationMessages oMessage = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);

            m_iMaxLoops = oScriptBase.NrOfLoops;
            m_oDuration = oScriptBase.Duration;
            m_bUseDuration = oScriptBase.UseDuration;
         
            // Child actions are read through the ScriptBase property rather than the oScriptBase
            // parameter, and are parsed into m_Actions with this action as both parsing parent and
            // parent.
            oMessage.AddRange(oParseState.ScriptParser.ParseActions(
                oParseState, this, this, classFactory, ScriptBase.Actions, m_Actions) );

            return oMessage;
        }

        /// <summary>
        /// Handles the custom pause action, so that the application can pause the decision model, that inherits from this.
        /// </summary>
        private void KineticPauseAction(IRunState oState)
        {
            // The pause request is sent as a CustomData entry "KINETIC.PAUSE" whose value is the
            // kinetic ID. It is wrapped in a CustomAction and an ExternalRuntimeState, and every
            // external listener is notified, so a listener can block or pause before the next
            // cycle starts.
            DocumentManagement.CustomData oData = new DocumentManagement.CustomData();
            oData.ID = ScriptBase.ID;
            oData.Data.Add("KINETIC.PAUSE", ScriptBase.ID);

            DocumentManagement.CustomAction oCustomerAction = new DocumentManagement.CustomAction();
            oCustomerAction.ID = ScriptBase.ID;
            oCustomerAction.Description = "Kinetic pause handler";
            oCustomerAction.Data = oData;

            ExternalRuntimeState oRunState = new ExternalRuntimeState();
            oRunState.Action = oCustomerAction;
            oState.ExtActionListeners.NotifyAll(oRunState);
        }

        /// <summary>
        /// Sequentially executes the child action. Implementation of IAction.
        /// </summary>
        public override int Run(IRunState oState)
        {
            // The duration window and the first-loop time are reset on each Run, so a repeated run
            // does not reuse the previous run's timing.
            m_oEndTime = DateTime.Now.Add(m_oDuration);
            m_firstLoopTime = DateTime.MinValue;
            ActionRunData.Clear();

            // In stacker kinetic mode the shared KineticState is seeded only when it is still
            // empty. A duration-based definition clears the local flag and sets
            // KineticState.Duration only if it is TimeSpan.Zero. Otherwise, for example, NrOfLoops
            // 10 is copied only if KineticState.NrOfLoops is 0.
            if (oState.KineticState.RunKineticAsStackerKinetic)
            {
                if (m_bUseDuration)
                {
                    m_bUseDuration = false;
                    if (oState.KineticState.Duration == TimeSpan.Zero)
                    {
                        oState.KineticState.UseDuration = true;
                        oState.KineticState.Duration = m_oDuration;
                    }
                }
                else
                {
                    if (oState.KineticState.NrOfLoops == 0)
                    {
                        oState.KineticState.NrOfLoops = m_iMaxLoops;
                    }

                }
            }


            // first move to first or current loop if stacker kinetic 
            bool fMoreCycles = First();

            //Update State
            UpdateCurrentCycle(oState);

            // Each stacker run executes a single cycle. The loop count is capped at one past the
            // stored cycle, and Next is called until CurrentLoop matches it. For example, a stored
            // cycle of 3 gives m_iMaxLoops 4 and skips loops 0 to 2.
            if (oState.KineticState != null && oState.KineticState.RunKineticAsStackerKinetic)
            {
                // Restore the first loop time
                if (CurrentLoop != oState.KineticState.CurrentCycle)
                {
                    // First() did not land on the stored cycle, so this is a later cycle. The
                    // original start time is restored, and interval waits stay measured from the
                    // plate's first loop instead of from now.
                    m_firstLoopTime = oState.KineticState.CurrentPlateSettings.TimeManagement.FirstLoopTime;
                }

                // restore MaxLoops
                m_iMaxLoops = oState.KineticState.CurrentCycle + 1;

                //move to curren kinetic loop
                while (fMoreCycles)
                {
                    // If Next returns false before the stored cycle is reached, fMoreCycles stays
                    // false and the main cycle loop is skipped.
                    if (CurrentLoop == oState.KineticState.CurrentCycle)
                        break;

                    fMoreCycles = Next();
                }
            }

            // The cycle stays on oState.Cycles only while its children run. The Pop at the end
            // must stay paired with this Push, and an exception thrown in between leaves this
            // action on the stack.
            oState.Cycles.Push(this);

            // send activity cycle start
            //
            ActivityNotification oActivityNotificationCycle = new ActivityNotification(oState.RunGuid);
            oActivityNotificationCycle.ID = ScriptBase.ID;
            oActivityNotificationCycle.TimeStamp = DateTime.Now;
            // Cycle numbers in activity messages are 1-based, so loop 0 is reported as 1.
            oActivityNotificationCycle.ActivityDictionary.Add("Plate_Measurement_Start_Cycle", CurrentLoop + 1);

            McsManager.GetMcs().SendMessage(oActivityNotificationCycle);

            while (fMoreCycles)
            {
                oActivityNotificationCycle = new ActivityNotification(oState.RunGuid);
                oActivityNotificationCycle.ID = ScriptBase.ID;
                oActivityNotificationCycle.TimeStamp = DateTime.Now;
                // A temperature value is added only when the reader exposes a temperature
                // interface. It is read from the "PLATE" sensor.
                oActivityNotificationCycle.ActivityDictionary.Add("Cycle_Start", CurrentLoop + 1);
                ITemperature oTemp = oState.Reader.Temperature;
                if (oTemp != null)
                {
                    oActivityNotificationCycle.ActivityDictionary.Add("Temperature", oTemp.GetTemperatureCurrent("PLATE"));
                }
                McsManager.GetMcs().SendMessage(oActivityNotificationCycle);

                // Kinetic preparation normally happens once, on the first loop. In stacker mode
                // each Run handles one cycle, so preparation repeats on every run.
                if (IsFirstLoop || oState.KineticState.RunKineticAsStackerKinetic)
                {
                    oState.RunTickers.SetTicker(ScriptBase.ID,
                        "KINETIC.PREPARE", RunTickerBase.TickCount);
                    // initialize all kinetic multilabelables
                    foreach (IAction oAction in m_Actions)
                    {
                        if (oAction is IMultilabelKineticable)
                        {
                            ((IMultilabelKineticable)oAction).PrepareMultilabelKinetic(oState);
                        }
                    }
                }

                oState.RunTickers.SetTicker(ScriptBase.ID,
                    "KINETIC.PREPARE.CYCLE", RunTickerBase.TickCount);

                Logging.Info("Run Multilabeling Kinetic cycle " + CurrentLoop);

                // iStep counts every child action, while iMultiLabel counts only non-injection
                // kinetic actions. For children [Injection, FI, Abs], IsFirstLabel is true for
                // Injection and FI, and FI and Abs report labels 1 and 2.
                int iMultiLabel = 0;
                int iStep = 0;
                foreach (IAction oAction in m_Actions)
                {
                    oState.IsFirstLabel = (iMultiLabel == 0);
                    // Timing is handled only before the first child of each cycle. The first loop
                    // records its start time unless one was restored. Later loops wait against
                    // that start time with the configured interval and maximum deviation, and only
                    // when the interval is positive.
                    if (iStep == 0)
                    {
                        // wait for interval only on first action
                        if (IsFirstLoop)
                        {
                            if (m_firstLoopTime == DateTime.MinValue)
                            {
                                m_firstLoopTime = DateTime.Now;
                            }
                        }
                        else
                        {
                            if (ScriptBase.TimeSpan.Ticks > 0)
                            {
                                IntervalWait(
                                        ScriptBase.ID,
                                        oState,
                                        m_firstLoopTime,
                                        ScriptBase.TimeSpan,
                                        ScriptBase.MaxDeviation
                                );
                            }
                        }
                        // This ticker is set after any interval wait, so it marks the actual start
                        // of the cycle's work.
                        oState.RunTickers.SetTicker(ScriptBase.ID,
                            "KINETIC.RUN.CYCLE", RunTickerBase.TickCount);

                    }

                    //don't send any action notification if multi label action is injection
                    if (oAction is IMultilabelKineticable)
                    {
                        // Injection actions are detected by cast. They still get prepare, run and
                        // terminate, but send no Label_Prepare or Label_Start message and do not
                        // advance the label number.
                        InjectionAction oInjectAction = oAction as InjectionAction;

                        // send activity prepare label action 
                        //
                        // don't send any action event if the action is an injection action
                        if (oInjectAction == null)
                        {
                            oActivityNotificationCycle = new ActivityNotification(oState.RunGuid);
                            oActivityNotificationCycle.ID = ScriptBase.ID;
                            oActivityNotificationCycle.TimeStamp = DateTime.Now;
                            oActivityNotificationCycle.ActivityDictionary.Add("Label_Prepare", iMultiLabel + 1);
                            oTemp = oState.Reader.Temperature;
                            if (oTemp != null)
                            {
                                oActivityNotificationCycle.ActivityDictionary.Add("Temperature", oTemp.GetTemperatureCurrent("PLATE"));
                            }
                            McsManager.GetMcs().SendMessage(oActivityNotificationCycle);
                        }

                        ((IMultilabelKineticable)oAction).PrepareMultilabelKineticCycle(CurrentLoop, oState);

                        // send activity start label action 
                        //
                        // don't send any action event if the action is an injection action
                        if (oInjectAction == null)
                        {
                            oActivityNotificationCycle = new ActivityNotification(oState.RunGuid);
                            oActivityNotificationCycle.ID = ScriptBase.ID;
                            oActivityNotificationCycle.TimeStamp = DateTime.Now;
                            oActivityNotificationCycle.ActivityDictionary.Add("Label_Start", iMultiLabel + 1);
                            oTemp = oState.Reader.Temperature;
                            if (oTemp != null)
                            {
                                oActivityNotificationCycle.ActivityDictionary.Add("Temperature", oTemp.GetTemperatureCurrent("PLATE"));
                            }
                            McsManager.GetMcs().SendMessage(oActivityNotificationCycle);
                        }

                        Logging.Info("Run Multilabeling Action Kinetic cycle " + CurrentLoop);
                        ((IMultilabelKineticable)oAction).RunMultilabelKineticCycle(CurrentLoop, oState);

                        ((IMultilabelKineticable)oAction).TerminateMultilabelKineticCycle(CurrentLoop, oState);

                        // increase label counter only for non-injection actions
                        if (oInjectAction == null)
                        {
                            iMultiLabel++;
                        }

                    }
                    else
                    {
                        // Children that are not kinetic-capable run through their plain Run on
                        // every cycle.
                        oAction.Run(oState);
                    }
                    iStep++;
                }

                oState.RunTickers.SetTicker(ScriptBase.ID,
                    "KINETIC.TERMINATE.CYCLE", RunTickerBase.TickCount);

                if (IsLastLoop)
                {
                    oState.RunTickers.SetTicker(ScriptBase.ID,
                        "KINETIC.TERMINATE", RunTickerBase.TickCount);
                    // On the last loop every kinetic-capable child is counted, injections
                    // included, unlike iMultiLabel. With three such children, the first gets
                    // IsFirstLabel and the third gets IsLastLabel when TerminateMultilabelKinetic
                    // is called.
                    int iAmountOfMLTReadings = 0;
                    foreach (IAction oAction in m_Actions)
                    {
                        if (oAction is IMultilabelKineticable)
                        {
                            iAmountOfMLTReadings++;
                        }
                    }

                    int iMultilableCount = 0;
                    oState.IsLastLabel = false;
                    foreach (IAction oAction in m_Actions)
                    {

                        if (oAction is IMultilabelKineticable)
                        {
                            oState.IsFirstLabel = (iMultilableCount == 0);
                            oState.IsLastLabel = (iAmountOfMLTReadings == ++iMultilableCount);

                            ((IMultilabelKineticable)oAction).TerminateMultilabelKinetic(oState);
                        }
                    }
                }

                // The pause notification is sent after every cycle, including the last, and before
                // Next moves the loop on.
                KineticPauseAction(oState);

                // Move to next loop
                fMoreCycles = Next();

                //Update state
                UpdateCurrentCycle(oState);
            }

            // send activity cycle end
            //
            oActivityNotificationCycle = new ActivityNotification(oState.RunGuid);
            oActivityNotificationCycle.ID = ScriptBase.ID;
            oActivityNotificationCycle.TimeStamp = DateTime.Now;
            // This message uses CurrentLoop as it stands after the final Next, without the +1
            // applied in the start messages.
            oActivityNotificationCycle.ActivityDictionary.Add("Plate_Measurement_End_Cycle", CurrentLoop);

            McsManager.GetMcs().SendMessage(oActivityNotificationCycle);


            //Cache first loop time (start of plate or stacker kinetic instance 1)
            if (oState.KineticState != null && oState.KineticState.RunKineticAsStackerKinetic)
            {
                // The start time is cached in the plate settings so the next stacker run of this
                // plate can restore it.
                oState.KineticState.CurrentPlateSettings.TimeManagement.FirstLoopTime = m_firstLoopTime;
            }
            ActionRunData.Clear();
            oState.Cycles.Pop();
            // Run clears its data, pops itself and always returns 0.
            return 0;
        }

    }
}
