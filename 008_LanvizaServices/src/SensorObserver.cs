/*
 * Creates the sensor watchers and gives each one a logger, the sensor and the callback to run on
 * changes. The factory keeps none of them, so the caller owns what it gets back.
 */
using System;
using System.Threading.Tasks;
using Lanviza.Common.Utils;
using Lanviza.Config;
using Lanviza.Hardware;
using Microsoft.Extensions.Logging;

namespace Lanviza.Services
{
    public class SensorObserver : ISensorObserver
    {
        private readonly IPingService _ping;
        private readonly ILogger _log;
        private readonly ILogger<StatePoller> _pollerLog;

        /// <summary>
        /// The logger typed for IPPinger is also given to the state tracker, so both log under that
        /// category.
        /// </summary>
        public SensorObserver(IPingService ping, ILogger<IPPinger> log, ILogger<StatePoller> pollerLog)
        {
            _ping = ping;
            _log = log;
            _pollerLog = pollerLog;
        }

        public ISelectedSensorState ObserveRuntimeState(
            IConfiguredSensor sensor,
            Func<SensorState, Task> onStateChanged) =>
            new SensorStateTracker(_log, sensor, onStateChanged);

        public ISensorIPConnection ObserveIPConnection(
            IAsyncSensor sensorRuntime,
            SensorParameters panel,
            Func<ConnectionState, Task> onConnectionStateChanged) =>
            new IPPinger(_log, _ping, sensorRuntime, panel, onConnectionStateChanged);

        public IStatePoller Poll(
            IConfiguredSensor sensor,
            Func<SensorState, Task> onStateChanged)
        {
            // A runtime that cannot report its state is rejected with InvalidOperationException
            // before any poller is created.
            if (!sensor.Runtime.CanGetSensorState)
                throw new InvalidOperationException("Can only poll runtimes supporting querying the sensor state.");

            return new StatePoller(_pollerLog, sensor, onStateChanged);
        }
    }
}
