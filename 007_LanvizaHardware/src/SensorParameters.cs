/*
 * Sensor settings handed to runtime calls; it declares no members.
 */
namespace Lanviza.Hardware
{
    public class SensorParameters
    {
    }
}
