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

        public StatePoller(ILogger<StatePoller> log, IConfiguredSensor sensor, Func<SensorState, Task> onStateChanged)
        {
            _timer = new Timer(async state =>
            {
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
