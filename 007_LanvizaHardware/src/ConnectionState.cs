/*
 * Network state of a sensor: up, down, or not yet known.
 */
namespace Lanviza.Hardware
{
    public enum ConnectionState
    {
        Unknown,
        Connected,
        Disconnected
    }
}
