/*
 * Fills 65536-entry ushort tables with LutUtils.LinearLut and SplineLut and checks their ends,
 * midpoint, rising order and inversion. It then checks LutUtils.GetWindowLevel on a synthetic
 * pixel set with two outliers.
 */
using System.Linq;
using Lanviza.Common.Utils;
using Lanviza.Common.Utils.Processing;
using Xunit;

namespace Lanviza.Tests.LanvizaCommon
{
    public class LutUtilsTests
    {
        [Fact]
        public void LinearLutStretchesTheWindowOverTheFullRange()
        {
            var lut = new ushort[65536];
            // LinearLut fills the array passed in and takes low before high, the reverse order of
            // Utils.GenerateLinearLut.
            LutUtils.LinearLut(lut, 0.25, 0.75, false);

            Assert.Equal(0, lut[16000]);
            Assert.InRange(lut[32768], 32000, 33500);
            Assert.Equal(65535, lut[50000]);
            Assert.Equal(65535, lut[65535]);
            // Zip with Skip(1) pairs each entry with its successor, so the table must never fall.
            Assert.True(lut.Zip(lut.Skip(1), (a, b) => a <= b).All(x => x));
        }

        [Fact]
        public void InvertedLinearLutRunsFromWhiteToBlack()
        {
            var lut = new ushort[65536];
            LutUtils.LinearLut(lut, 0.25, 0.75, true);

            Assert.Equal(65535, lut[16000]);
            Assert.InRange(lut[32768], 32000, 33500);
            Assert.Equal(0, lut[65535]);
        }

        [Fact]
        public void SplineLutRisesBetweenTheShouldersAndCoversTheLastEntry()
        {
            var lut = new ushort[65536];
            // The window runs from 0.2 to 0.8, about 13107 to 52428 of 65535, with a floor of 1000
            // and a ceiling of 64000. Index 13000 lies below the window and 53000 above it, so
            // both sit on the flat ends.
            LutUtils.SplineLut(lut, 0.2, 0.8, 0.1, 0.1, 0.1, 0.1, 1000, 64000, false);

            Assert.InRange(lut[0], 999, 1000);
            Assert.Equal(lut[0], lut[13000]);
            Assert.InRange(lut[53000], 63999, 64000);
            Assert.Equal(lut[53000], lut[65535]);
            Assert.InRange(lut[32768], 20000, 45000);
            // The b + 1 allows a dip of one step, such as rounding can cause, while the curve
            // still rises overall.
            Assert.True(lut.Zip(lut.Skip(1), (a, b) => a <= b + 1).All(x => x));

            var inverted = new ushort[65536];
            LutUtils.SplineLut(inverted, 0.2, 0.8, 0.1, 0.1, 0.1, 0.1, 1000, 64000, true);
            // Inversion mirrors the values within 0 to 65535: 65535 - 1000 = 64535 at the start
            // and 65535 - 64000 = 1535 at the end.
            Assert.InRange(inverted[0], 64533, 64535);
            Assert.InRange(inverted[65535], 1534, 1535);
        }

        [Fact]
        public void WindowLevelIgnoresRareOutliersAndFollowsTheBodyPart()
        {
            // Gives 10000 values evenly spaced from 10000 to 49996, then replaces the first two
            // with the outliers 1 and 65535.
            var pixels = Enumerable.Range(0, 10000).Select(i => (ushort)(10000 + i * 4)).ToArray();
            pixels[0] = 1;
            pixels[1] = 65535;

            var (first, second) = LutUtils.GetWindowLevel(pixels, "paw", "dp", ProcessingHardness.Soft);
            // The results stay near the body of the data, 10000 to 49996, not near 1 or 65535, so
            // the two outliers are ignored.
            Assert.InRange(first * 65535, 49900, 49999);
            Assert.InRange(second * 65535, 10150, 10250);

            var (_, chest) = LutUtils.GetWindowLevel(pixels, "Chest", "VD", ProcessingHardness.Soft);
            // For "Chest" and "VD", the second value lies exactly 8000 of 65535 below that for
            // "paw" and "dp".
            Assert.Equal(second * 65535 - 8000, chest * 65535, 6);
        }
    }
}
