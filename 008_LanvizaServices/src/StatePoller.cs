/*
 * Polls a configured sensor every two seconds on a timer thread, starting at once, and keeps the
 * latest reading in State. A reading that throws is logged and recorded as SensorState.Error. When
 * a reading differs from the one before it, the callback is awaited, and any failure in it is only
 * logged. An interlocked flag stops ticks from overlapping.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Lanviza.Hardware;

namespace Lanviza.Services
{
    public class StatePoller : IStatePoller
    {
        private const double PERIOD_S = 2.0;

        private Timer _timer;

        /// <summary>
        /// Holds 1 while a tick runs and 0 otherwise, swapped atomically so that concurrent timer
        /// callbacks agree on it.
        /// </summary>
        private int _busy;

        public StatePoller(ILogger<StatePoller> log, IConfiguredSensor sensor, Func<SensorState, Task> onStateChanged)
        {
            _timer = new Timer(async state =>
            {
                // a tick that comes while the last one still runs is skipped
                if (Interlocked.Exchange(ref _busy, 1) == 1) return;
                var oldState = State;
                try
                {
                    State = sensor.Runtime.GetSensorState(sensor.Parameters);
                }
                catch (Exception ex)
                {
                    log.LogError(ex, "Failed to poll state of {0}.", sensor);
                    State = SensorState.Error;
                }
                try
                {
                    if (oldState != State)
                        await onStateChanged(State);
                }
                catch (Exception ex)
                {
                    log.LogError(ex, "Failed state changed handler.");
                }
                // Cleared only after the handler's await completes, so a slow handler makes later
                // ticks skip.
                Interlocked.Exchange(ref _busy, 0);
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(PERIOD_S));
        }

        public SensorState State { get; private set; }

        public void Dispose()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
