/*
 * Checks the MinMax extension on doubles: NaN entries are skipped, and an empty sequence returns
 * positive infinity as min and negative infinity as max, so min greater than max marks empty
 * input.
 */
using Lanviza.Controls;
using Xunit;

namespace Lanviza.Tests.LanvizaControls
{
    public class ExtensionsTests
    {
        [Fact]
        public void MinMax_FindsSmallestAndLargest_IgnoringNaN()
        {
            var (min, max) = new[] { double.NaN, 3.0, -2.5, 7.0, double.NaN }.MinMax();

            Assert.Equal(-2.5, min);
            Assert.Equal(7.0, max);
        }

        [Fact]
        public void MinMax_OfEmptySequence_IsInfinities()
        {
            var (min, max) = new double[0].MinMax();

            Assert.Equal(double.PositiveInfinity, min);
            Assert.Equal(double.NegativeInfinity, max);
        }
    }
}
