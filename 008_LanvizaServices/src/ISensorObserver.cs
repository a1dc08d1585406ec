/*
 * Watches sensors in three ways: a runtime's state, a sensor's IP connection, or polling; each
 * change goes to an async callback, and the returned object exposes the latest state.
 */
using System;
using System.Threading.Tasks;
using Lanviza.Hardware;

namespace Lanviza.Services
{
    public interface ISensorObserver
    {
        ISelectedSensorState ObserveRuntimeState(IConfiguredSensor sensor, Func<SensorState, Task> onStateChanged);

        ISensorIPConnection ObserveIPConnection(IAsyncSensor sensorRuntime, SensorParameters panel, Func<ConnectionState, Task> onConnectionStateChanged);

        IStatePoller Poll(IConfiguredSensor sensor, Func<SensorState, Task> onStateChanged);
    }

    public interface ISelectedSensorState
    {
        SensorState State { get; }
    }

    public interface ISensorIPConnection
    {
        ConnectionState State { get; }
    }

    /// <summary>
    /// Of the three watchers, only the poller is disposable.
    /// </summary>
    public interface IStatePoller : IDisposable
    {
        SensorState State { get; }
    }
}
