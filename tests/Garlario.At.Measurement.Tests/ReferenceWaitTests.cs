/*
 * Checks that a remaining-wait step fails the run when its referenced step started too long ago. A
 * stub ticker reports a system start time set in the past. The stub is stored in a fresh run state
 * under the referenced step's ID. The action is parsed from its document step and then run against
 * that state.
 */
using System;
using Garlario.At.DocumentManagement;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Server;
using Garlario.At.Measurement.Server.Actions;
using Xunit;

namespace Garlario.At.Measurement.Tests
{
    /// <summary>
    /// Waits timed from a reference ticker.
    /// </summary>
    public class ReferenceWaitTests
    {
        /// <summary>A ticker started the given time ago.</summary>
        private class PastTicker : IRunTicker
        {
            private readonly ulong m_uSystemMicroSeconds;

            public PastTicker(TimeSpan oAgo)
            {
                // TimeSpan ticks are 100 ns, so Ticks / 10 gives microseconds; 6 s is 60,000,000
                // ticks, which is 6,000,000 µs subtracted from the current system count.
                m_uSystemMicroSeconds = RunTickerBase.SystemTickCountInMicroSeconds - (ulong)(oAgo.Ticks / 10);
            }

            /// <summary>
            /// The constructor sets none of these, so they stay zero; the ticker's start is held
            /// only in the system time values.
            /// </summary>
            public ulong MicroSeconds { get; set; }
            public uint MilliSeconds { get; set; }
            public long DurationMicroSeconds { get; set; }
            public int DurationMilliSeconds { get; set; }
            public ulong SystemMicroSeconds { get { return m_uSystemMicroSeconds; } }
            public uint SystemMilliSeconds { get { return (uint)(m_uSystemMicroSeconds / 1000); } }
        }

        [Fact]
        public void RemainingWaitLaterThanTheAllowedDeviationFailsTheRun()
        {
            RemainingWaitTime oWait = new RemainingWaitTime();
            oWait.ID = 8;
            oWait.RefTimeID = 7;
            oWait.TimeSpan = TimeSpan.FromSeconds(1);
            oWait.MaxDeviation = TimeSpan.FromSeconds(1);
            RemainingWaitTimeAction oAction = new RemainingWaitTimeAction();
            oAction.Parse(null, null, null, new DefaultFactory(), oWait);

            // the referenced step started 6 s ago: the wait ends 5 s late, 1 s is allowed
            RunState oState = new RunState();
            // Key 7 matches the wait's RefTimeID, and the ticker is stored with the state's active
            // well name.
            oState.RunTickers.SetTicker(7, oState.ActiveWellName, new PastTicker(TimeSpan.FromSeconds(6)));

            Assert.Throws<MeasurementException>(() => oAction.Run(oState));
        }
    }
}
