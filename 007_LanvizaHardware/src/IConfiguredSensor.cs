/*
 * A sensor with its parameters and runtime; StateChanged passes the sensor and its new state.
 */
using System;

namespace Lanviza.Hardware
{
    public interface IConfiguredSensor
    {
        IAsyncSensor Runtime { get; }

        SensorParameters Parameters { get; }

        SensorState State { get; }

        event Action<IConfiguredSensor, SensorState> StateChanged;
    }
}
