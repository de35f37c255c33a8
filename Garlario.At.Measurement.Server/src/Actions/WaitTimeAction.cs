/*
 * Carries out a scripted wait step. The delay is either a plain span or, when a reference time ID
 * is set, a deadline measured from a run ticker keyed by that ID and the expanded injection-start
 * name. Before waiting, Run checks the last-cycle skip and sends an activity notification.
 * WaitOverLongTermPosition does the waiting; for waits over 10 seconds with the plate in, it parks
 * the plate at the heating position and then moves it back to where it was before the deadline.
 * Late starts are either reported or, beyond MaxDeviation, raised as a kinetic timeout.
 */
namespace Garlario.At.Measurement.Server.Actions
{
    using System;
    using System.Threading;

    using Garlario.At.Common.Results;
    using Garlario.At.DocumentManagement;
    using Garlario.At.Instrument.Common;
    using Garlario.At.Instrument.Common.Reader;
    using Garlario.At.Measurement.Common;
    using Garlario.At.Measurement.Server;

    public class WaitTimeAction : Action, IAction
    {
        #region Constructors

        public WaitTimeAction()
        {
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Uses an "as" cast, so if the script object is not a WaitTime this is null and every
        /// property below that goes through it throws.
        /// </summary>
        private WaitTime ScriptBase
        {
            get { return base.ScriptBase as WaitTime; }
        }

        #endregion

        #region Public Properties

        public TimeSpan TimeSpan
        {
            get { return this.ScriptBase.TimeSpan; }
            set { this.ScriptBase.TimeSpan = value; }
        }

        public TimeSpan MaxDeviation
        {
            get { return this.ScriptBase.MaxDeviation; }
            set { this.ScriptBase.MaxDeviation = value; }
        }

        public int RefTimeID
        {
            get { return this.ScriptBase.RefTimeID; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only forwards to the base Parse, passing the factory after the script object as the base
        /// signature expects.
        /// </summary>
        public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, WaitTime oScriptBase)
        {
            var messages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);

            return messages;
        }

        /// <summary>
        /// Blocks the calling thread until waitTime has passed since entry, logging each phase and
        /// the total time taken.
        /// </summary>
        public void WaitOverLongTermPosition(IRunState oState, TimeSpan waitTime)
        {
            this.Logging.Debug("LongTerm Wait Sequence to drumble for " + waitTime.TotalSeconds + " sec.");
            DateTime SequenceStartTime = DateTime.Now;

            // TimeSpan ticks are 100 ns, so dividing by 10 gives microseconds; the check below
            // then means a wait longer than 10 000 000 µs, which is 10 s.
            var waitTimeinMicroSeconds = (UInt64)waitTime.Ticks / 10;
            DateTime oTargetSystemTimeEnd = SequenceStartTime + waitTime;
            IMovementReader oReader = oState.Reader.Movement;
            if (oReader.IsPlateOut() == false && waitTimeinMicroSeconds > 10 * ((Int64)1000000))
            {
                // The absolute X/Y of the plate carrier is kept so it can be restored after the
                // wait at the heating position.
                var startX = oReader.GetAbsolute("MTP", "X");
                var startY = oReader.GetAbsolute("MTP", "Y");

                // 1st move to incubation position
                DateTime startMoveA = DateTime.Now;
                oReader.MoveToLogicalPosition("MTP", "HEATING");
                DateTime endMoveA = DateTime.Now;
                TimeSpan durationMoveA = endMoveA - startMoveA;
                this.Logging.Debug("Moved to Incubation Position in " + durationMoveA.TotalSeconds + " sec. (" + durationMoveA.ToString() + ")");

                // 30 000 000 ticks is 3 s, kept spare so the move back has time before the
                // deadline.
                TimeSpan reserve = new TimeSpan(30 * ((Int64)1000000));
                // Example: a 60 s wait where the move takes 2 s leaves about 60 − 2 (already
                // elapsed) − 2 (expected return move) − 3 = 53 s to sleep here.
                TimeSpan timeToWaitIncubation = oTargetSystemTimeEnd - DateTime.Now - durationMoveA - reserve;

                this.Logging.Debug("Wait over Incubation Position = " + timeToWaitIncubation.TotalSeconds + " sec. (" + timeToWaitIncubation.ToString() + ")");
                if (timeToWaitIncubation.TotalMilliseconds > 0)
                {
                    Thread.Sleep(timeToWaitIncubation);
                }
                else
                {
                    this.Logging.Debug("Wait Time Action: Time to wait < 0");
                }

                // 2nd move back to initial absolute position
                startMoveA = DateTime.Now;
                oReader.MoveToAbsolute("MTP", "X", startX, "Y", startY);
                endMoveA = DateTime.Now;
                durationMoveA = endMoveA - startMoveA;
                this.Logging.Debug("Moved back to last absolute position in " + durationMoveA.TotalSeconds + " sec. (" + durationMoveA.ToString() + ")");

                // Whatever remains up to the deadline fixed at entry is slept here, so the whole
                // call still ends close to waitTime after it began.
                TimeSpan timeToWaitAbsolute = oTargetSystemTimeEnd - DateTime.Now;
                this.Logging.Debug("Wait over Absolute Position = " + timeToWaitAbsolute.TotalSeconds + " sec. = " + ((int)(timeToWaitAbsolute.Ticks / TimeSpan.TicksPerMillisecond)).ToString() + " (" + timeToWaitAbsolute.ToString() + ")");
                if (timeToWaitAbsolute.TotalMilliseconds > 0)
                {
                    Thread.Sleep(timeToWaitAbsolute);
                }
                else
                {
                    this.Logging.Debug("Wait Time Action: Time to End < 0");
                }
            }
            else
            {
                // Short waits, or any wait while the plate is out, just sleep in place without
                // moving the carrier.
                if (waitTime.TotalMilliseconds > 0)
                {
                    Thread.Sleep(waitTime);
                }
                else
                {
                    this.Logging.Debug("Waiting Time Action: Wait time < 0");
                }
            }

            DateTime CompleteSequenceEndTime = DateTime.Now;
            this.Logging.Debug("Complete Wait Sequence done in " + new TimeSpan(CompleteSequenceEndTime.Ticks - SequenceStartTime.Ticks).TotalSeconds + " sec.");
        }
        #endregion

        #region IAction Members

        /// <summary>
        /// Always returns 0; a late start beyond MaxDeviation or a missing ticker ends it with an
        /// exception instead.
        /// </summary>
        public override int Run(IRunState oState)
        {
            this.Logging.Info("Wait for " + this.ScriptBase.TimeSpan.ToString() + " to delay.");

            // In the innermost loop's last pass the wait is skipped entirely when the script asks
            // for it.
            if (this.ScriptBase.IgnoreInLastCycle && oState.Cycles.Count > 0)
            {
                var cycle = oState.Cycles.Peek();
                if (cycle.IsLastLoop)
                {
                    return 0;
                }
            }

            if (this.ScriptBase.RefTimeID > 0)
            {
                if (this.ScriptBase.TimeSpan.TotalMilliseconds > 0)
                {
                    this.Logging.Info("START Wait for " + this.ScriptBase.TimeSpan.ToString() + " to delay.");

                    // The ticker is found by RefTimeID together with the expanded injection-start
                    // name, so the wait counts from that ticker's start, not from now.
                    var referenceName = oState.ExpandReferenceName("INJECTION.START." + ("{$Well}").ToString());
                    var myTicker = oState.RunTickers.GetTicker(this.ScriptBase.RefTimeID, referenceName);
                    if (myTicker == null)
                    {
                        throw MeasurementException.ParameterOutOfRange("RefTimeID");
                    }

                    // Example: ticker at 1 000 000 µs and a 5 s span give a target of 6 000 000
                    // µs; if the system clock reads 4 500 000 µs, the difference is 1 500 000 µs,
                    // so 1.5 s is waited.
                    ulong waitTimeinMicroSeconds = (UInt64)this.ScriptBase.TimeSpan.Ticks / 10;
                    var systemMcAtStart = (Int64)(myTicker.SystemMicroSeconds + waitTimeinMicroSeconds);
                    var differenceInTime = systemMcAtStart - (Int64)RunTickerBase.SystemTickCountInMicroSeconds;

                    // A negative difference means the target is already past. With MaxDeviation
                    // zero, nothing is waited and nothing is reported.
                    if ((differenceInTime < 0) && !(this.ScriptBase.MaxDeviation == TimeSpan.Zero))
                    {
                        // Microseconds times 10 give ticks, the unit of MaxDeviation. Being 200
                        // 000 µs late is 2 000 000 ticks (0.2 s), which a 1 s limit lets through
                        // to the notification branch.
                        if (Math.Abs(differenceInTime) * 10 > this.ScriptBase.MaxDeviation.Ticks)
                        {
                            var waitTime = new TimeSpan(differenceInTime * 10);
                            throw MeasurementException.MeasurementKineticTimeout(waitTime.TotalSeconds.ToString() + "s");
                        }
                        else
                        {
                            var waitTime = new TimeSpan(differenceInTime * 10);
                            var note = new ActivityNotification(oState.RunGuid);
                            note.ID = this.ScriptBase.ID;
                            note.TimeStamp = DateTime.Now;
                            // The negative span is sent so the receiver sees how late the step
                            // started.
                            note.ActivityDictionary.Add("Wait", waitTime);
                            McsManager.GetMcs().SendMessage(note);
                        }
                    }
                    else if (differenceInTime > 0)
                    {
                        var waitTime = new TimeSpan(differenceInTime * 10);
                        var notificationAtStart = new ActivityNotification(oState.RunGuid);
                        notificationAtStart.ID = this.ScriptBase.ID;
                        notificationAtStart.TimeStamp = DateTime.Now;
                        notificationAtStart.ActivityDictionary.Add("Wait", waitTime);
                        McsManager.GetMcs().SendMessage(notificationAtStart);

                        this.WaitOverLongTermPosition(oState, waitTime);
                    }

                    this.Logging.Info(" FINISHED Wait for Well: " + oState.ActiveWellName + " (Ticker: " + myTicker.MilliSeconds.ToString() + "),  " + this.ScriptBase.TimeSpan.ToString() + " to delay.");
                }
            }
            else if (this.ScriptBase.TimeSpan.Ticks > 0)
            {
                // Without a reference time, the configured span is announced and then waited from
                // now.
                var notificationAtStart = new ActivityNotification(oState.RunGuid);
                notificationAtStart.ID = this.ScriptBase.ID;
                notificationAtStart.TimeStamp = DateTime.Now;
                notificationAtStart.ActivityDictionary.Add("Wait", this.ScriptBase.TimeSpan);
                McsManager.GetMcs().SendMessage(notificationAtStart);

                this.WaitOverLongTermPosition(oState, this.ScriptBase.TimeSpan);
            }

            return 0;
        }
        #endregion
    }
}
