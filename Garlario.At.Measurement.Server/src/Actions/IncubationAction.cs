/*
 * Runs an incubation step that holds shaking, wait and at most one remaining-wait action, parsed
 * from an Incubation script node. Parse fills m_oActions through the parse state's script parser,
 * which creates the children through ParseItem. Parse then sets the remaining wait so that the
 * children roughly fill the incubation time. Run sends start and finish notifications through the
 * Mcs manager. When the plate is in and the wait is at least 5 seconds, it moves the plate to the
 * heating position, runs the children, moves back and sleeps out the rest of the time.
 */
using System;
using System.Collections.Generic;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Server;

using System.Diagnostics;


namespace Garlario.At.Measurement.Server.Actions
{
    internal class IncubationAction : Action, ISubActionable
    {

        #region Constants

        /// <summary>
        /// Seconds set aside for the move back from the heating position. Both Run and
        /// recalculateRemainingWaitTime subtract it.
        /// </summary>
        private const int I_MINIMAL_TIME_FOR_MOVEMENT = 3;
        private const int I_MINIMAL_TIME_FOR_INCUBATE = 5;
        #endregion

        #region Attributes

        private ActionList m_oActions;

        /// <summary>
        /// Set when the first RemainingWaitTime child is parsed. Nothing shown resets it, so a
        /// second one in the same instance throws, even across repeated Parse calls.
        /// </summary>
        private bool m_bRemainingTimeFound;

        #endregion

        #region Constructors

        public IncubationAction()
        {
            m_oActions = new ActionList();
            m_bRemainingTimeFound = false;
        }


        #endregion

        #region Private Members

        /// <summary>
        /// The cast yields null when the script node is not an Incubation, and every property below
        /// would then throw NullReferenceException.
        /// </summary>
        private Garlario.At.DocumentManagement.Incubation ScriptBase
        {
            get
            {
                return base.ScriptBase as Garlario.At.DocumentManagement.Incubation;
            }
        }

        #endregion

        #region Properties

        public System.TimeSpan TimeSpan
        {
            get
            {
                return ScriptBase.TimeSpan;
            }
            set
            {
                ScriptBase.TimeSpan = value;
            }
        }

        public System.TimeSpan MinTimeSpan
        {
            get
            {
                return this.ScriptBase.MinTimeSpan;
            }
        }

        public System.TimeSpan MaxDeviation
        {
            get
            {
                return this.ScriptBase.MaxDeviation;
            }
            set
            {
                ScriptBase.MaxDeviation = value;

            }
        }

        public int RefTimeID
        {
            get
            {
                return this.ScriptBase.RefTimeID;
            }
        }

        #endregion
        #region Methods

        public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, Garlario.At.Measurement.Server.IFactory classFactory, Garlario.At.DocumentManagement.Incubation oScriptBase)
        {
            ValidationMessages messages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            // Parse all actions
            messages.AddRange(oParseState.ScriptParser.ParseActions(oParseState, this, this, classFactory, ScriptBase.Actions, m_oActions));
            // Must run after ParseActions, because it reads the TimeSpans of the children that
            // were just parsed.
            recalculateRemainingWaitTime();
            return messages;
        }
        public override ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, object oScriptBase, IFactory classFactory)
        {
            ValidationMessages messages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            // Parse all actions
            messages.AddRange(oParseState.ScriptParser.ParseActions(oParseState, this, this, classFactory, ScriptBase.Actions, m_oActions));
            recalculateRemainingWaitTime();
            return messages;
        }
        public override ValidationMessages ParseItem(IParseState oParseState, IAction oParsingParent, IAction oParent, object oAction, IFactory classFactory, IActionList actions)
        {
            ValidationMessages messages = new ValidationMessages();
            // Compares exact types, so a subclass of Shaking or WaitTime is not matched and ends
            // in the "Action is not supported" exception.
            if (oAction.GetType() == typeof(Shaking))
            {
                object oShakingAction = classFactory.NewInstance(typeof(ShakingAction));
                ShakingAction oNewShaking = oShakingAction as ShakingAction;
                messages.AddRange(oNewShaking.Parse(oParseState, this, oParent, classFactory, oAction as Shaking));
                actions.Add(oNewShaking);
            }
            else if (oAction.GetType() == typeof(WaitTime))
            {
                object oWaitTimeAction = classFactory.NewInstance(typeof(WaitTimeAction));
                WaitTimeAction oNewWaitTime = oWaitTimeAction as WaitTimeAction;
                messages.AddRange(oNewWaitTime.Parse(oParseState, this, oParent, classFactory, oAction as WaitTime));
                actions.Add(oNewWaitTime);
            }
            else if (oAction.GetType() == typeof(RemainingWaitTime))
            {
                if (!m_bRemainingTimeFound)
                {
                    object oRemainingWaitTime = classFactory.NewInstance(typeof(RemainingWaitTimeAction));
                    RemainingWaitTimeAction oNewRemainingWaitTime = oRemainingWaitTime as RemainingWaitTimeAction;
                    messages.AddRange(oNewRemainingWaitTime.Parse(oParseState, this, oParent, classFactory, oAction as RemainingWaitTime));
                    actions.Add(oNewRemainingWaitTime);
                    m_bRemainingTimeFound = true;
                }
                else
                {
                    throw new MeasurementException("Only one remainig time supported");
                }
            }
            else
            {
                throw new MeasurementException("Action is not supported");
            }

            return messages;
        }

        /// <summary>
        /// Blocks the calling thread for the whole incubation time and always returns 0.
        /// </summary>
        public override int Run(IRunState oState)
        {
            DateTime Time1 = DateTime.Now;
            TimeSpan oWaitTime = ScriptBase.TimeSpan;
            Logging.Info("Incubation starts (necessary time: " + ScriptBase.TimeSpan.ToString() + ")");
            Logging.Debug("LongTerm Wait Sequence to drumble for " + oWaitTime.TotalSeconds + " sec.");
            ActivityNotification oIncubationMsg = new ActivityNotification(oState.RunGuid);
            oIncubationMsg.ID = ScriptBase.ID;
            oIncubationMsg.TimeStamp = DateTime.Now;
            oIncubationMsg.ActivityDictionary.Add("Incubation_Started", "");
            McsManager.GetMcs().SendMessage(oIncubationMsg);
            // Ticks are 100 ns, so dividing by 10 gives microseconds. The 5000000 below is
            // therefore 5 seconds.
            ulong tt = (ulong)oWaitTime.Ticks / 10ul;

            // The end time is fixed at the start, so the final sleep absorbs any time taken by
            // movement and by the children.
            DateTime oFinishTime = Time1 + oWaitTime;

            IMovementReader oMovementReader = oState.Reader.Movement;
            int iP1X, iP1Y;
            DateTime oTStart, oTEnd;
            TimeSpan span;

            // Only this branch runs the child actions. When the plate is out, or the wait is under
            // 5 seconds, the code just sleeps.
            if ((!oMovementReader.IsPlateOut()) && tt >= 5000000ul)
            {
                // Records the current MTP position so the plate can return to it after heating.
                iP1X = oMovementReader.GetAbsolute("MTP", "X");
                iP1Y = oMovementReader.GetAbsolute("MTP", "Y");
                oTStart = DateTime.Now;
                oMovementReader.MoveToLogicalPosition("MTP", "HEATING");
                oTEnd = DateTime.Now;
                span = oTEnd - oTStart;
                Logging.Debug("Moved to Incubation Position in " + span.TotalSeconds + " sec. (" + span.ToString() + ")");
                Logging.Debug("Doing the Job ");
                foreach (Action oAct in m_oActions)
                {

                    oAct.Run(oState);
                }
                TimeSpan TsMovementRequired = new TimeSpan(I_MINIMAL_TIME_FOR_MOVEMENT * TimeSpan.TicksPerSecond);
                TimeSpan tsForHW = DateTime.Now - oTEnd;
                // Example: a 60 s wait, a 2 s move out, children taking 40 s and the 3 s margin
                // give 60 - (40 + 2 + 3) = 15 s of sleep before moving back. If the result is zero
                // or negative, the code does not sleep.
                TimeSpan tsWaitTimeToMove = oWaitTime - (tsForHW + span + TsMovementRequired);
                if (tsWaitTimeToMove.Ticks > 0)
                    System.Threading.Thread.Sleep(tsWaitTimeToMove);
                oTStart = DateTime.Now;
                oMovementReader.MoveToAbsolute("MTP", "X", iP1X, "Y", iP1Y);

                oTEnd = DateTime.Now;
                span = oTEnd - oTStart;
                Logging.Debug("Moved back to last absolute position in " + span.TotalSeconds + " sec. (" + span.ToString() + ")");

                // Sleeps until Time1 + TimeSpan. If the move back overran the finish time, it does
                // not sleep.
                TimeSpan wait = new TimeSpan(oFinishTime.Ticks - DateTime.Now.Ticks);
                if (wait.Ticks > 0)
                {
                    System.Threading.Thread.Sleep(wait);
                }
            }
            else
                if (oWaitTime.Ticks > 0)
                {
                    // The else ends at this statement. The braced block below is not part of it
                    // and runs after either path.
                    System.Threading.Thread.Sleep(oWaitTime);
                }
            {
                DateTime Time2 = DateTime.Now;
                ActivityNotification oFinishIncubationMsg = new ActivityNotification(oState.RunGuid);
                oFinishIncubationMsg.ID = ScriptBase.ID;
                oFinishIncubationMsg.TimeStamp = DateTime.Now;
                oFinishIncubationMsg.ActivityDictionary.Add("Incubation_Finished", "");
                McsManager.GetMcs().SendMessage(oFinishIncubationMsg);
                Logging.Debug("Complete Incubation Sequence done in " + (new TimeSpan(Time2.Ticks - Time1.Ticks)).TotalSeconds + " sec.");
                return 0;
            }

        }

        /// <summary>
        /// The remaining wait time has to be recalculated. It is that the whole wait time minus
        /// all the processing times before this action. 
        /// </summary>
        private void recalculateRemainingWaitTime()
        {
            // Example: a 60 s incubation with 20 s shaking and a 10 s wait leaves 30 s, minus 3 s
            // for movement, so the remaining wait gets 27 s. The result can be negative when the
            // children exceed the total. The remaining-wait child may sit anywhere in the list,
            // because the loop subtracts from every shaking and wait child.
            TimeSpan remainingWaitTime = ScriptBase.TimeSpan;
            // Only a holder, replaced if a remaining-wait child is found. If none is found it is
            // never used.
            RemainingWaitTimeAction remainingWaitTimeAction = new RemainingWaitTimeAction();
            bool bremainingWaitTimeFound = false;

            foreach (Action oAction in m_oActions)
            {
                if (oAction is ShakingAction)
                {
                    remainingWaitTime = remainingWaitTime.Subtract(((ShakingAction)oAction).TimeSpan);
                }
                else if (oAction is WaitTimeAction)
                {
                    remainingWaitTime = remainingWaitTime.Subtract(((WaitTimeAction)oAction).TimeSpan);
                }
                else if (oAction is RemainingWaitTimeAction)
                {
                    remainingWaitTimeAction = (RemainingWaitTimeAction)oAction;
                    bremainingWaitTimeFound = true;
                }
            }
            if (bremainingWaitTimeFound)
            {
                remainingWaitTimeAction.TimeSpan = remainingWaitTime.Subtract(new TimeSpan(0, 0, I_MINIMAL_TIME_FOR_MOVEMENT));
            }
        }

        #endregion

        #region ISubActionable Members

        public IActionList Actions { get { return m_oActions; } }

        #endregion

    }
}
