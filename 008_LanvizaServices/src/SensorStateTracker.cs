/*
 * Follows a configured sensor's state by subscribing to its StateChanged event. It keeps the last
 * state and passes each real change to an async callback, which is started without being awaited.
 * Callback failures are logged, not rethrown.
 */
using System;
using System.Threading.Tasks;
using Lanviza.Common.Utils;
using Lanviza.Hardware;
using Microsoft.Extensions.Logging;

namespace Lanviza.Services
{
    public class SensorStateTracker : ISelectedSensorState, IDisposable
    {
        private readonly ILogger _log;
        private readonly IConfiguredSensor _sensor;
        private readonly Func<SensorState, Task> _onStateChanged;

        public SensorStateTracker(
            ILogger log,
            IConfiguredSensor sensor,
            Func<SensorState, Task> onStateChanged)
        {
            _log = log;
            _sensor = sensor;
            _onStateChanged = onStateChanged;

            _sensor.StateChanged += OnSensorStateChanged;

            // Trigger initial state, the default one too
            State = sensor.State;
            // The returned task is not awaited, so the constructor does not wait for the callback.
            // The lambda logs any failure together with the sensor and state.
            _onStateChanged(State).SafeRunAndForget(ex => _log.LogError(ex,
                "Failed to handle sensor {0} state {1} change.", sensor, State));
        }

        public SensorState State { get; private set; }

        private void OnSensorStateChanged(IConfiguredSensor sensor, SensorState state)
        {
            // Repeated events that carry the current state are dropped, so the callback sees only
            // transitions.
            if (State == state) return;

            State = state;
            _onStateChanged(state).SafeRunAndForget(ex => _log.LogError(ex,
                "Failed to handle sensor {0} state {1} change.", sensor, state));
        }

        public void Dispose()
        {
            // Until this runs, the sensor's event holds a reference to the tracker and keeps
            // invoking the callback.
            _sensor.StateChanged -= OnSensorStateChanged;
        }
    }
}
