/*
 * Saves gray images built with Part10File, reads them back through DicomImageHost, and checks the
 * high and low fractions and the invert flag that Utils.GetLutParameters derives from the
 * photometric interpretation, the window elements and the bit depth. It also checks the
 * 65536-entry table from Utils.GenerateLinearLut.
 */
using System;
using System.IO;
using DicomLibrary;
using LibraryUtils = DicomLibrary.Utils;
using Xunit;

namespace Lanviza.Tests.DicomLibrary
{
    public class LutParametersTests
    {
        /// <summary>
        /// Saves the file, reads its parameters, and deletes the temporary file even when the read
        /// throws.
        /// </summary>
        private static (double high, double low, bool invert) Parameters(Part10File file)
        {
            var path = file.Save();
            try
            {
                return LibraryUtils.GetLutParameters(new DicomImageHost(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void WindowIsReadBackAsFractionsOfTheRange()
        {
            // As the product writes level 0.25 and window 0.75: centre 0.5 and width 0.5 of 65535.
            var (high, low, invert) = Parameters(new Part10File().Image("MONOCHROME2", 16).Text(0x0028, 0x1050, "DS", "32768").Text(0x0028, 0x1051, "DS", "32768"));

            // Centre 32768 and width 32768 span 16384 to 49152. Divided by 65535, that is about
            // 0.25002 and 0.75001, hence the four-decimal tolerance.
            Assert.Equal(0.75, high, 4);
            Assert.Equal(0.25, low, 4);
            Assert.False(invert);
        }

        [Fact]
        public void MonochromeOneIsInvertedAndNoWindowMeansTheFullRange()
        {
            // MONOCHROME1 alone sets the invert flag. With no window elements, the range is the
            // whole 0 to 1.
            Assert.Equal((1.0, 0.0, true), Parameters(new Part10File().Image("MONOCHROME1", 16)));
            Assert.Equal((1.0, 0.0, false), Parameters(new Part10File().Image("MONOCHROME2", 16)));
        }

        [Fact]
        public void RenderedImagesKeepTheFullRangeUninverted()
        {
            var file = new Part10File().Image("MONOCHROME1", 8).Text(0x0028, 0x1050, "DS", "100").Text(0x0028, 0x1051, "DS", "50");

            // The 8-bit image has a window and MONOCHROME1, yet gets the full, uninverted range.
            Assert.Equal((1.0, 0.0, false), Parameters(file));
        }

        [Fact]
        public void LinearLutRunsFromLevelToWindow()
        {
            // GenerateLinearLut takes high before low. With 0.75 and 0.25, entries below about
            // 16384 map to 0 and entries above about 49151 map to 65535; inverting swaps the two
            // ends.
            var lut = LibraryUtils.GenerateLinearLut(0.75, 0.25, false);
            var inverted = LibraryUtils.GenerateLinearLut(0.75, 0.25, true);

            Assert.Equal(65536, lut.Length);
            Assert.Equal((0, 65535), (lut[16000], lut[50000]));
            Assert.InRange(lut[32768], 32000, 33500);
            Assert.Equal((65535, 0), (inverted[16000], inverted[50000]));
        }
    }
}
