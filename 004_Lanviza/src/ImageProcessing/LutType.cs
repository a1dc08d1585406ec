/*
 * Selects a linear or a spline lookup table.
 */
namespace Lanviza.ImageProcessing
{
    public enum LutType
    {
        Linear,
        Spline
    }
}
