/*
 * A two-way processing choice: Soft or Hard.
 */
namespace Lanviza.Common.Utils.Processing
{
    public enum ProcessingHardness
    {
        Soft,
        Hard
    }
}
