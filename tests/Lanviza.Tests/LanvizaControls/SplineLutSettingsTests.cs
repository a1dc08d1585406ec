/*
 * Fills a full 16-bit lookup table through LutUtils.SplineLut with fixed toe and shoulder settings
 * and checks its shape. Below the lower bound the table sits at the left shoulder, between the
 * bounds it rises without ever falling, above the upper bound it sits at the right shoulder, and
 * the inverted table mirrors this.
 */
using Lanviza.Common.Utils;
using Lanviza.Controls;
using Xunit;

namespace Lanviza.Tests.LanvizaControls
{
    public class SplineLutSettingsTests
    {
        private static readonly SplineLutSettings Settings = new SplineLutSettings
        {
            XfPercent = 0.3,
            YfPercent = 0.1,
            XsPercent = 0.3,
            YsPercent = 0.1,
            LeftShoulder = 1280,
            RightShoulder = 65280
        };

        private static ushort[] SplineLut(bool invert)
        {
            // 65536 entries, one for each 16-bit input value.
            var lut = new ushort[65536];
            LutUtils.SplineLut(lut, 0.2, 0.8, Settings.XfPercent, Settings.YfPercent, Settings.XsPercent, Settings.YsPercent,
                Settings.LeftShoulder, Settings.RightShoulder, invert);
            return lut;
        }

        [Fact]
        public void SplineLut_RisesFromLeftToRightShoulderBetweenLevelAndWindow()
        {
            var lut = SplineLut(invert: false);

            // The last entry, lut[65535], is left out of these checks.
            for (var i = 1; i < 65535; i++)
            {
                Assert.True(lut[i] >= lut[i - 1], $"lut[{i}] = {lut[i]} < lut[{i - 1}] = {lut[i - 1]}");
            }
            Assert.InRange(lut[0], 1279, 1280);
            // (int)(0.2 * 65535) - 1 = 13106 is the last input below the lower bound and must
            // still be at the left shoulder, 1280.
            Assert.InRange(lut[(int)(0.2 * 65535) - 1], 1279, 1280);
            // Symmetric toe and shoulder put the middle of the window halfway between the shoulders.
            Assert.InRange(lut[32767], 33270, 33290);
            // (int)(0.8 * 65535) + 1 = 52429 is the first input past the upper bound and must
            // already be at the right shoulder, 65280.
            Assert.InRange(lut[(int)(0.8 * 65535) + 1], 65279, 65280);
            Assert.InRange(lut[65534], 65279, 65280);
        }

        [Fact]
        public void SplineLut_Inverted_FallsFromTheTop()
        {
            var lut = SplineLut(invert: true);

            // Inverted outputs are 65535 minus the normal ones: 65535 - 1280 = 64255 at input 0,
            // about 65535 - 33280 = 32255 in the middle, and 65535 - 65280 = 255 at the top.
            Assert.InRange(lut[0], 64254, 64255);
            Assert.InRange(lut[32767], 32245, 32265);
            Assert.InRange(lut[65534], 254, 255);
        }
    }
}
