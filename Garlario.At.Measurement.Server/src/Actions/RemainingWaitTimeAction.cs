/*
 * Delays a measurement run until a set time has passed, counted either from a run ticker chosen by
 * RefTimeID or, without one, from the moment Run is called. Run works out how much of the wait
 * remains, reports it to the MCS as a "Wait" activity notification, and hands that time to
 * WaitOverLongTermPosition. That method sleeps the thread. For waits above ten seconds with the
 * plate inside, it first parks the MTP at its HEATING position and returns it to the saved X/Y
 * position before the deadline. The duration, deviation and ticker reference live on the
 * RemainingWaitTime script object, not on the action.
 */
namespace Garlario.At.Measurement.Server.Actions
{
	using System;
	using System.Threading;
	using System.Windows.Forms;

	using Garlario.At.Common;
	using Garlario.At.Common.Results;
	using Garlario.At.DocumentManagement;
	using Garlario.At.Instrument.Common;
	using Garlario.At.Instrument.Common.Reader;
	using Garlario.At.Instrument.Server;
	using Garlario.At.Measurement.Common;

	public class RemainingWaitTimeAction : Action, IAction
	{
		public RemainingWaitTimeAction()
		{
		}

		/// <summary>
		/// Casts with as, so this is null when the base script object is not a RemainingWaitTime;
		/// every property below reads through it.
		/// </summary>
		private RemainingWaitTime ScriptBase
		{
			get { return base.ScriptBase as RemainingWaitTime; }
		}

		public TimeSpan TimeSpan
		{
			get
			{
				return this.ScriptBase.TimeSpan;
			}
			set
			{
				this.ScriptBase.TimeSpan = value;
			}
		}

		public TimeSpan MaxDeviation
		{
			get
			{
				return this.ScriptBase.MaxDeviation;
			}
			set
			{
				this.ScriptBase.MaxDeviation = value;
			}
		}

		/// <summary>
		/// Read-only here; zero or less means the wait is not tied to a ticker (see Run).
		/// </summary>
		public int RefTimeID
		{
			get
			{
				return this.ScriptBase.RefTimeID;
			}
		}

		public ValidationMessages Parse(
			IParseState oParseState,
			IAction oParsingParent,
			IAction oParent,
			IFactory classFactory,
			RemainingWaitTime oScriptBase)
		{
			var oValidationMessages = base.Parse(
				oParseState,
				oParsingParent,
				oParent,
				oScriptBase,
				classFactory);

			return oValidationMessages;
		}

		/// <summary>
		/// Measures against a fixed target of timeStart + waitTime, so the time spent moving the
		/// plate counts toward the wait rather than adding to it.
		/// </summary>
		public void WaitOverLongTermPosition(IRunState oState, TimeSpan waitTime)
		{
			this.Logging.Debug("LongTerm Wait Sequence to drumble for " + waitTime.TotalSeconds + " sec.");
			var timeStart = DateTime.Now;
			ulong waitTimeMicroSeconds = (ulong)(waitTime.Ticks) / 10UL;
			var timeAbsTarget = timeStart + waitTime;
			var reader = oState.Reader.Movement;
			// Parking only happens when the plate is in the reader and the wait exceeds 10,000,000
			// µs (10 s); otherwise the thread sleeps in place.
			if (!reader.IsPlateOut() && waitTimeMicroSeconds > 10000000UL)
			{
				// The current MTP coordinates are saved so the plate can be returned to exactly
				// this spot after incubation.
				int x = reader.GetAbsolute("MTP", "X");
				int y = reader.GetAbsolute("MTP", "Y");
				var time = DateTime.Now;
				reader.MoveToLogicalPosition("MTP", "HEATING");
				var endTime = DateTime.Now;
				var diff = endTime - time;
				this.Logging.Debug("Moved to Incubation Position in " + diff.TotalSeconds + " sec. (" + diff.ToString() + ")");
				var timeJITTER = new TimeSpan(30000000L);
				// Subtracts the outbound move time as an estimate of the return move, plus a 3 s
				// margin (30,000,000 ticks). Example: with a 60 s wait and a 5 s move out, 55 s
				// are left, so it sleeps 47 s, leaving about 8 s for a 5 s move back and a final 3
				// s sleep.
				var diffWait = timeAbsTarget - DateTime.Now - diff - timeJITTER;
				this.Logging.Debug("Wait over Incubation Position = " + diffWait.TotalSeconds + " sec. (" + diffWait.ToString() + ")");
				// Thread.Sleep throws on negative spans, so a negative result is only logged.
				if (diffWait.TotalMilliseconds > 0)
				{
					Thread.Sleep(diffWait);
				}
				else
				{
					this.Logging.Debug("Remainig Wait Time Action: Time to wait time < 0 before moved back.");
				}

				time = DateTime.Now;
				reader.MoveToAbsolute("MTP", "X", x, "Y", y);
				endTime = DateTime.Now;
				diff = endTime - time;
				this.Logging.Debug("Moved back to last absolute position in " + diff.TotalSeconds + " sec. (" + diff.ToString() + ")");
				// The final sleep absorbs whatever remains, so the end time does not depend on how
				// accurate the move estimate was.
				var diffWaitAbs = timeAbsTarget - DateTime.Now;
				this.Logging.Debug("Wait over Absolute Position = " + diffWaitAbs.TotalSeconds + " sec. = " + ((int)(diffWaitAbs.Ticks / TimeSpan.TicksPerMillisecond)).ToString() + " (" + diffWaitAbs.ToString() + ")");
				if (diffWaitAbs.TotalMilliseconds > 0)
				{
					Thread.Sleep(diffWaitAbs);
				}
				else
				{
					this.Logging.Debug("Remainig Wait Time Action: Time to wait time < 0 after moved back");
				}
			}
			else if (waitTime.TotalMilliseconds > 0)
			{
				Thread.Sleep(waitTime);
			}
			else
			{
				this.Logging.Debug("Remainig Wait Time Action: Remaining Wait time < 0");
			}

			var timeEnd = DateTime.Now;
			this.Logging.Debug("Complete Wait Sequence done in " + new TimeSpan(timeEnd.Ticks - timeStart.Ticks).TotalSeconds + " sec.");
		}

		#region INTERFACE IMPLEMENTATIONS

		/// <summary>
		/// Always returns 0; a missing ticker or lateness beyond the tolerance surfaces as an
		/// exception instead.
		/// </summary>
		public override int Run(IRunState oState)
		{
			this.Logging.Info("Wait for " + this.ScriptBase.TimeSpan.ToString() + " to delay.");
			// With IgnoreInLastCycle set, the wait is skipped when the cycle returned by Peek is
			// in its last loop.
			if (this.ScriptBase.IgnoreInLastCycle && oState.Cycles.Count > 0)
			{
				var peek = oState.Cycles.Peek();
				if (peek.IsLastLoop)
				{
					return 0;
				}
			}

			// Ticker mode: the target is the ticker's time plus TimeSpan, so earlier steps already
			// eat into the wait.
			if (ScriptBase.RefTimeID > 0 && ScriptBase.TimeSpan.TotalMilliseconds > 0)
			{
				this.Logging.Info("START Wait for " + this.ScriptBase.TimeSpan.ToString() + " to delay.");
				var ticker = oState.RunTickers.GetTicker(ScriptBase.RefTimeID, oState.ActiveWellName);
				if (ticker == null)
				{
					throw MeasurementException.ParameterOutOfRange("RefTimeID");
				}

				ulong waitTimeMicroSeconds = (ulong)(ScriptBase.TimeSpan.Ticks) / 10UL;
				// Example: a ticker at 1,000,000 µs and a TimeSpan of 30 s give a target of
				// 31,000,000 µs; at a current count of 25,000,000 µs, 6,000,000 µs (6 s) remain.
				long abstime = (long)ticker.SystemMicroSeconds + (long)waitTimeMicroSeconds;
				long remainingTimeMicroSeconds = abstime - (long)RunTickerBase.SystemTickCountInMicroSeconds;
				// Late case: if MaxDeviation is zero, nothing is checked or sent and the run
				// continues; otherwise lateness within the tolerance is reported as a negative
				// Wait.
				if (remainingTimeMicroSeconds < 0)
				{
					if (ScriptBase.MaxDeviation.Ticks != 0)
					{
						// MaxDeviation ticks are tenths of a microsecond, so they are divided by
						// ten before comparing with microseconds.
						if (Math.Abs(remainingTimeMicroSeconds) > ScriptBase.MaxDeviation.Ticks / 10L)
						{
							var remainingTimeToWait = new TimeSpan(remainingTimeMicroSeconds * 10L);
							var remainingTimeToWaitInS = remainingTimeToWait.TotalSeconds;
							throw MeasurementException.MeasurementKineticTimeout(remainingTimeToWaitInS.ToString() + "s");
						}

						TimeSpan lateTime = new TimeSpan(remainingTimeMicroSeconds * 10L);
						ActivityNotification oActivityLateMessage = new ActivityNotification(oState.RunGuid);
						oActivityLateMessage.ID = ScriptBase.ID;
						oActivityLateMessage.TimeStamp = DateTime.Now;

						oActivityLateMessage.ActivityDictionary.Add("Wait", lateTime);
						McsManager.GetMcs().SendMessage(oActivityLateMessage);
					}
				}
				else if (remainingTimeMicroSeconds > 0)
				{
					// Multiplying by ten turns the remaining microseconds back into 100 ns ticks.
					TimeSpan remainingTimeToWait = new TimeSpan(remainingTimeMicroSeconds * 10L);
					ActivityNotification oActivityRunningMessage = new ActivityNotification(oState.RunGuid);
					oActivityRunningMessage.ID = ScriptBase.ID;
					oActivityRunningMessage.TimeStamp = DateTime.Now;

					oActivityRunningMessage.ActivityDictionary.Add("Wait", remainingTimeToWait);
					McsManager.GetMcs().SendMessage(oActivityRunningMessage);

					WaitOverLongTermPosition(oState, remainingTimeToWait);
				}

				this.Logging.Info(" FINISHED Wait for Well: " + oState.ActiveWellName + " (Ticker: " + ticker.MilliSeconds.ToString() + "),  " + this.ScriptBase.TimeSpan.ToString() + " to delay.");
			}
			else if (this.ScriptBase.TimeSpan.Ticks > 0)
			{
				ActivityNotification oActivityRunningMessage = new ActivityNotification(oState.RunGuid);
				oActivityRunningMessage.ID = ScriptBase.ID;
				oActivityRunningMessage.TimeStamp = DateTime.Now;

				oActivityRunningMessage.ActivityDictionary.Add("Wait", ScriptBase.TimeSpan);
				McsManager.GetMcs().SendMessage(oActivityRunningMessage);

				this.WaitOverLongTermPosition(oState, ScriptBase.TimeSpan);
			}

			return 0;
		}

		#endregion
	}
}
