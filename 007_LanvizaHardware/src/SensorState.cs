/*
 * Sensor state as reported by a runtime or a poller: unknown or error.
 */
namespace Lanviza.Hardware
{
    public enum SensorState
    {
        Unknown,
        Error
    }
}
