using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Devices;
using Lanviza.Hardware;
using Lanviza.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Lanviza.Tests.LanvizaServices
{
    public class SensorMonitorTests
    {
        /// <summary>
        /// A real PingService is used, so the connection test sends actual pings; null loggers
        /// discard output.
        /// </summary>
        private readonly SensorObserver _observer = new SensorObserver(new PingService(), NullLogger<IPPinger>.Instance, NullLogger<StatePoller>.Instance);

        /// <summary>
        /// Waits up to 10 seconds for a report and fails the test instead of hanging when none
        /// comes.
        /// </summary>
        private static T WaitFor<T>(BlockingCollection<T> reports)
        {
            Assert.True(reports.TryTake(out var report, TimeSpan.FromSeconds(10)));
            return report;
        }

        [Fact]
        public void DetectorStateIsReportedOnChangeOnly()
        {
            // The detector starts in Error, and the next step sets that same value again.
            var detector = new StandInDetector { State = SensorState.Error };
            var reports = new BlockingCollection<SensorState>();

            // The returned tracker is cast to reach disposal and, below, its current state.
            using (var tracker = (IDisposable)_observer.ObserveRuntimeState(detector, s => { reports.Add(s); return Task.CompletedTask; }))
            {
                detector.State = SensorState.Error;
                detector.State = SensorState.Unknown;

                Assert.Equal(SensorState.Unknown, ((ISelectedSensorState)tracker).State);
            }
            detector.State = SensorState.Error;

            // Only Error then Unknown are recorded. Repeating an unchanged value adds nothing
            // more, and the change made after disposal is not reported.
            Assert.Equal(new[] { SensorState.Error, SensorState.Unknown }, reports.ToArray());
        }

        [Fact]
        public void ConnectionFollowsThePingOfTheDetectorAddress()
        {
            var reachable = new StandInDetector();
            var unknown = new StandInDetector { IPAddress = IPAddress.None };
            var reports = new BlockingCollection<(StandInDetector, ConnectionState)>();

            using ((IDisposable)_observer.ObserveIPConnection(reachable, reachable.Parameters, s => { reports.Add((reachable, s)); return Task.CompletedTask; }))
            using ((IDisposable)_observer.ObserveIPConnection(unknown, unknown.Parameters, s => { reports.Add((unknown, s)); return Task.CompletedTask; }))
            {
                // Both watchers report concurrently, so arrival order is not fixed and the checks
                // use Contains.
                var states = new[] { WaitFor(reports), WaitFor(reports) };

                Assert.Contains((reachable, ConnectionState.Connected), states);
                Assert.Contains((unknown, ConnectionState.Disconnected), states);
            }
        }

        [Fact]
        public void PollerReportsTheRuntimeState()
        {
            var detector = new StandInDetector { RuntimeState = SensorState.Error };
            var reports = new BlockingCollection<SensorState>();

            using (var poller = _observer.Poll(detector, s => { reports.Add(s); return Task.CompletedTask; }))
            {
                // The first poll result reflects the detector's runtime state.
                Assert.Equal(SensorState.Error, WaitFor(reports));
                Assert.Equal(SensorState.Error, poller.State);
            }

            // Poll throws at once, before any polling starts, when the detector cannot report its
            // state.
            Assert.Throws<InvalidOperationException>(() => _observer.Poll(new StandInDetector { CanGetSensorState = false }, s => Task.CompletedTask));
        }
    }
}
