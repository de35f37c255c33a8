/*
 * Repeats child work in loops, counted either by a maximum loop count or by a wall-clock duration,
 * and keeps a zero-based loop counter that the other members read. Both Run overloads compute the
 * end time from the duration, push this cycle onto the run state's cycle stack and pop it when
 * done. The simple overload runs the child actions directly. The other drives a cycle processor
 * through prepare, per-loop prepare/run/terminate and terminate steps, stepping the counter with
 * First and Next. IntervalWait paces loops against a reference time, and the two ratio-reading
 * hooks are empty for subclasses to override.
 */
namespace Garlario.At.Measurement.Server.Actions
{
    #region using

    using System;

    using Garlario.At.Measurement.Common;
    using Garlario.At.DocumentManagement;
    using Garlario.At.Measurement.Grid;
    using Garlario.At.Instrument.Common.Reader;
    using Garlario.At.Common.Results;
    using System.Diagnostics.Contracts;

    #endregion

    public abstract class CycleAction : Action, ICycleAction
    {
        #region fields
        /// <summary>
        /// Child actions executed on each loop by the simple Run overload; subclasses fill this
        /// list when parsing.
        /// </summary>
        protected ActionList m_Actions = new ActionList();
        /// <summary>
        /// Number of loops in count mode, e.g. 3 gives loops 0, 1 and 2.
        /// </summary>
        protected int m_iMaxLoops;
        /// <summary>
        /// Selects duration mode (loop until m_oEndTime) over count mode (loop up to m_iMaxLoops).
        /// </summary>
        protected Boolean m_bUseDuration;
        protected TimeSpan m_oDuration = new TimeSpan();
        /// <summary>
        /// Recomputed as now plus m_oDuration at the start of each Run and read by Next and
        /// IsLastLoop.
        /// </summary>
        protected DateTime m_oEndTime = System.DateTime.Now;
        /// <summary>
        /// Zero-based index of the loop in progress, reset at the start of each run.
        /// </summary>
        private int m_iLoop = 0;
        #endregion

        #region  Conctructors
        public CycleAction()
        {
        }
        #endregion

        #region Propeties
        /// <summary>
        /// Hides the base property with the Base type so that its ID can be read for the start
        /// notification.
        /// </summary>
        private new Base ScriptBase
        {
            get { return base.ScriptBase; }
        }

        public IActionList Actions
        {
            get { return m_Actions; }
        }
        #endregion

        #region publics
        // // // // // // // // // // // // // 
        // Action Node Methods
        // // // // // // // // // // // // // 

        // Called by script runner
        public override int Run(IRunState oState)
        {
            // Taking the end time first fixes the duration window to this call; with a zero
            // duration the duration test fails at once and no loop runs.
            m_oEndTime = System.DateTime.Now.Add(m_oDuration);

            // Pushed so that nested actions can find the enclosing cycle, and popped once the
            // loops have finished.
            oState.Cycles.Push(this);
            
            // Reset so that a repeated run counts again from zero.
            m_iLoop = 0;
            
            // This simple path repeats until the end time in duration mode and counts loops
            // otherwise; in loop mode a zero or negative loop maximum runs no child action at all.
            while (m_bUseDuration ? System.DateTime.Now < m_oEndTime : m_iLoop < m_iMaxLoops)
            {
                foreach (Action oAction in m_Actions)
                {
                    oAction.Run(oState);
                }
                // The counter advances only after the whole child list has run, so every child in
                // one pass sees the same loop index.
                m_iLoop++;
            }

            oState.Cycles.Pop();
            return 0;
        }

        /// <summary>
        /// Loop variant driven by a cycle processor. PrepareCycle runs once, then each loop calls
        /// PrepareCycleLoop, RunCycleLoop and TerminateCycleLoop with the current index, and
        /// TerminateCycle runs once at the end.
        /// </summary>
        public int Run(IRunState oState, GridPathItem item, ICycleable cycleProc, IActionList actionList)
        {
            m_oEndTime = System.DateTime.Now.Add(m_oDuration);
         
            oState.Cycles.Push(this);

            // it's very important to clear the active action dictionary!
            ActionRunData.Clear();

            ActivityNotification activityNotification = new ActivityNotification(oState.RunGuid);
            activityNotification.ID = this.ScriptBase.ID;
            activityNotification.TimeStamp = DateTime.Now;
            // The reported loop number is one-based, as CurrentLoop + 1.
            activityNotification.ActivityDictionary.Add("Cycle_Start", this.CurrentLoop + 1);
            McsManager.GetMcs().SendMessage(activityNotification);
            
            cycleProc.PrepareCycle(oState, actionList);

            // hier werden die Loops durchgeführt
            for (bool goNext = First() ; goNext ; goNext = Next()) 
            {
                // First always returns true, so at least one loop runs even with a zero loop
                // maximum or an already expired duration.
                cycleProc.PrepareCycleLoop(this.CurrentLoop, item, oState, actionList);
                Logging.Info("Run cycle " + this.CurrentLoop);
                cycleProc.RunCycleLoop(this.CurrentLoop, item, oState, actionList);
                cycleProc.TerminateCycleLoop(this.CurrentLoop, item, oState, actionList);
            }

            //Hier wird das Cycle wieder fertiggestellt
            cycleProc.TerminateCycle(oState, actionList);

            // Cleared again after the cycle so that run data from these loops is not left behind.
            ActionRunData.Clear();
            oState.Cycles.Pop();
            
            return 0;
        }


        public virtual int MaxLoops
        {
            get { return m_iMaxLoops; }
        }

        public virtual int CurrentLoop
        {
            get { return m_iLoop; }
        }

        public virtual bool IsFirstLoop
        {
            get
            {
                return (m_iLoop == 0);
            }
        }

        public virtual bool IsLastLoop
        {
            get
            {
                // In duration mode this becomes true only once the end time has passed; in count
                // mode it matches index MaxLoops - 1, e.g. loop 2 of 3.
                if (m_bUseDuration)
                    return System.DateTime.Now > m_oEndTime;
                else
                    return m_iLoop == (MaxLoops - 1);
            }
        }


        /// <summary>
        /// Resets the counter to the first loop and always permits it.
        /// </summary>
        public virtual bool First()
        {
            m_iLoop = 0;
            return true;
        }


        /// <summary>
        /// Advances the counter and reports whether another loop is due. In duration mode that
        /// holds while now is before the end time; in count mode it holds while the counter is
        /// below MaxLoops - 1. With MaxLoops 3, Run sees loops 0, 1 and 2, then Next returns false
        /// at 2.
        /// </summary>
        public virtual bool Next()
        {
            if (m_bUseDuration)
            {
                if (System.DateTime.Now < m_oEndTime)
                {
                    m_iLoop++;
                    return true;
                }
                else
                    return false;
            }
            else
            {
                if (CurrentLoop < (MaxLoops - 1))
                {
                    m_iLoop++;
                    return true;
                }
                else
                    return false;
            }

        }


        /// <summary>
        /// Copies the current zero-based loop index to the reader's measurement; nothing happens
        /// when the reader has no measurement.
        /// </summary>
        public virtual void UpdateCurrentCycle(IRunState oState)
        {
            IMeasurement oMeasurement = oState.Reader.Measurement;

            if (null != oMeasurement)
            {
                oMeasurement.CurrentCycle = m_iLoop;
            }
        }

        /// <summary>
        /// reference time is a analysis time of the action before the cycle, normally the last one
        /// position movement action runs a while.
        /// </summary>
        /// <param name="id">action id used for the activity notifications</param>
        /// <param name="oState">actual runs states</param>
        /// <param name="referenceTime">calculation time of start time, normaly the time of the last action</param>
        /// <param name="timeSpan">time interval between the cycles</param>
        /// <param name="maxDeviation">maximum useful deviation before an error is thrown</param>
        protected void IntervalWait(int id, IRunState oState, DateTime referenceTime, TimeSpan timeSpan, TimeSpan maxDeviation)
        {
            // The target time of this loop is the reference time plus one interval per loop index:
            // reference 10:00:00, interval 30 s and loop 2 give 10:01:00.
            long LastActionEndTicks = referenceTime.Ticks + (this.CurrentLoop * timeSpan.Ticks);
            DateTime nowTime = DateTime.Now;

            // calculate the rest cycle time in ms
            long RestCyleTime = (LastActionEndTicks - nowTime.Ticks) / TimeSpan.TicksPerMillisecond;

            ActivityNotification activityNotification;

            // do not wait when late limit is exceeded - add trace info
            if (RestCyleTime < 0 && maxDeviation.Ticks != 0)
            {
                // check out of time
                if (System.Math.Abs(RestCyleTime) > maxDeviation.TotalMilliseconds)
                {
                    // The remaining time is negative here. For example, target 10:01:00 and now
                    // 10:01:02 with 1 s allowed deviation give -2000 ms, which throws with the
                    // text "-2s".
                    TimeSpan deltaTime = new TimeSpan(RestCyleTime * TimeSpan.TicksPerMillisecond);
                    throw MeasurementException.MeasurementKineticTimeout(deltaTime.TotalSeconds.ToString() + "s");
                }
                else
                {
                    // Within the allowed lateness (say -2000 ms against 5 s) no wait happens; the
                    // negative gap is reported as Cycle_Wait and the method returns. With a zero
                    // maxDeviation a late loop skips this block and, because the remaining time
                    // isn't positive, returns without waiting or throwing.
                    TimeSpan waitTime = new TimeSpan(RestCyleTime * TimeSpan.TicksPerMillisecond);
                    activityNotification = new ActivityNotification(oState.RunGuid);
                    activityNotification.ID = id;
                    activityNotification.TimeStamp = nowTime;
                    activityNotification.ActivityDictionary.Add("Cycle_Wait", waitTime);
                    McsManager.GetMcs().SendMessage(activityNotification);
                    return;
                }
            }

            // waiting can be done
            if (((RestCyleTime) > 0))
            {
                // A positive remaining time, e.g. now 10:00:55.5 against target 10:01:00, gives
                // 4500 ms and a 4.5 s wait.
                TimeSpan ActivityWaitTime = new TimeSpan(RestCyleTime * TimeSpan.TicksPerMillisecond);
                string logInfo = string.Format("Sleep for {0} to delay the cycle.\n" +
                                               "Reference time = {1}; next action time = {2} ({3} sec.); now = {4}",
                                               ActivityWaitTime.ToString(),
                                               (FormatDateTimeWithMillis(referenceTime)),
                                               FormatDateTimeWithMillis(new DateTime(LastActionEndTicks)),
                                               LastActionEndTicks / 1e+7,
                                               (FormatDateTimeWithMillis(DateTime.Now)));
                Logging.Info(logInfo);

                // create the activity notification information
                activityNotification = new ActivityNotification(oState.RunGuid);
                activityNotification.ID = id;
                activityNotification.TimeStamp = nowTime;
                activityNotification.ActivityDictionary.Add("Cycle_Wait", ActivityWaitTime);
                McsManager.GetMcs().SendMessage(activityNotification);

                // wait, but check STOP!
                WaitTimeAction waitTime = new WaitTimeAction();
                // The sleep goes through WaitTimeAction rather than blocking here directly, as the
                // stop check above relies on.
                waitTime.WaitOverLongTermPosition(oState, ActivityWaitTime);
            }
        }

		/// <summary>
		/// Appends the milliseconds as three digits to the default date text, e.g. 42 ms gives
		/// ".042".
		/// </summary>
		private string FormatDateTimeWithMillis(DateTime dateTime)
		{
			return string.Format("{0}.{1:000}", dateTime.ToString(), dateTime.Millisecond);
		}

        /// <summary>
        /// Empty hook that subclasses override to act on a ratio reading action while it is
        /// prepared.
        /// </summary>
        public virtual void OnPrepareRatioReading( IRunState oState, IRatioReadingAction readingAction )
        {
            // nothing to do here
        }

        /// <summary>
        /// Empty hook that subclasses override to act on a ratio reading action for a grid path
        /// item during a scan.
        /// </summary>
        public virtual void OnRunScanRatioReading( IRunState oState, GridPathItem pathItem, IRatioReadingAction readingAction )
        {
            // nothing to do here
        }
        #endregion
    }
}
