/*
 * Builds 16-bit grayscale lookup tables and runs images through them. LinearLut and SplineLut fill
 * a caller-owned table indexed by raw pixel value, and Apply maps every pixel of an image through
 * such a table into a new Gray16 bitmap. GetWindowLevel picks a window from the image itself. It
 * builds a histogram, walks in from each end until a small fraction of the pixels has been passed,
 * and shifts the results by a preset that GenerateBpData chooses from body part, view and
 * hardness. Its result is a pair on a 0 to 1 scale, the same scale on which the table builders
 * take their level and window.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lanviza.Common.Utils.Processing;

namespace Lanviza.Common.Utils
{
    public static class LutUtils
    {
        /// <summary>
        /// Returns a new frozen image and leaves the input untouched. The table is indexed directly
        /// by pixel value, so it must hold an entry for every value that occurs in the image.
        /// </summary>
        public static FrozenBitmapSource Apply(FrozenBitmapSource processedImage, IReadOnlyList<ushort> lut)
        {
            var image = new GrayImage(processedImage);
            var pixels = image.Pixels;
            var width = image.Width;
            var height = image.Height;

            var lutTransformed = new ushort[2 * width * height];

            // Partitioner.Create gives each worker a contiguous index range, and the ranges never
            // overlap, so each output slot is written by one worker and no locking is needed.
            Parallel.ForEach(Partitioner.Create(0, pixels.Length), range =>
            {
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    lutTransformed[i] = lut[pixels[i]];
                }
            });

            // The stride is 2 * width bytes because each Gray16 pixel takes two bytes. A grayscale
            // format needs no palette, and the source image's DPI is carried over.
            return new FrozenBitmapSource(BitmapSource.Create(width, height, processedImage.DpiX, processedImage.DpiY, PixelFormats.Gray16, null, lutTransformed, 2 * width));
        }

        /// <summary>
        /// Fills the table with a five-piece curve over the normalized input v = i / 65535. The
        /// output is flat at the left shoulder below level, then follows a power-law toe, a
        /// straight middle segment and a power-law shoulder ending at window, and is flat at the
        /// right shoulder from window up. level and window are on the 0 to 1 scale, while the
        /// shoulders are on the 0 to 65535 output scale.
        /// </summary>
        public static void SplineLut(IList<ushort> lut, double level, double window, double xfPercent, double yfPercent, double xsPercent, double ysPercent, double leftShoulder, double rightShoulder, bool invert)
        {
            const int imgMax = 65535;
            double xf = xfPercent;
            double yf = yfPercent;
            // xf and yf say where the toe ends, as fractions of the input span and the output
            // height. xs and ys are taken as complements, so an xsPercent of 0.1 makes the
            // straight segment end at 90% of the span.
            double xs = 1.0 - xsPercent;
            double ys = 1.0 - ysPercent;

            double leftY = leftShoulder / imgMax;
            double rightY = rightShoulder / imgMax;

            // w is the input span between level and window, and sh is the output height between
            // the shoulders, both in normalized units.
            double w = window - level;
            double sh = rightY - leftY;

            // Slope of the straight segment between its end points (sx, sy) and (fx, fy), measured
            // from level and the left shoulder; (fy - sy) / (fx - sx) reduces to this expression.
            double slope = sh / w * (ys - yf) / (xs - xf);
            double sx = xf * w;
            double sy = yf * sh;
            double fx = xs * w;
            double fy = ys * sh;

            // The exponents make each power curve meet the straight segment with the same value
            // and the same slope, so the curve has no kink. The toe sc * x^sp passes through (sx,
            // sy) with derivative sp * sy / sx, which equals slope when sp = sx * slope / sy. For
            // example, with w 0.6, sh 1, xf 0.2, yf 0.1 and both complements at 0.9, sx is 0.12,
            // sy is 0.1, slope is about 1.905 and sp is about 2.29: a toe that starts flat and
            // bends upward. The shoulder is built the same way, mirrored from window.
            double fp = (w - fx) * slope / (sh - fy);
            double fc = (sh - fy) / Math.Pow(w - fx, fp);
            double sp = sx * slope / sy;
            double sc = sy / Math.Pow(sx, sp);

            // Every index from 0 to 65535 is written, so the table must hold at least 65536
            // entries; each worker owns a distinct index range.
            Parallel.ForEach(Partitioner.Create(0, imgMax + 1), range =>
            {
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    double v = i / (double)imgMax;

                    double p;
                    if (v < level)
                    {
                        p = leftY;
                    }
                    else if (v < level + sx)
                    {
                        p = sc * Math.Pow(v - level, sp) + leftY;
                    }
                    else if (v < level + fx)
                    {
                        p = slope * (v - sx - level) + sy + leftY;
                    }
                    else if (v < window)
                    {
                        // At v = level + fx this gives rightY - (sh - fy), which equals leftY +
                        // fy, the straight segment's end value. It reaches rightY exactly at
                        // window.
                        p = rightY - fc * Math.Pow(window - v, fp);
                    }
                    else
                    {
                        p = rightY;
                    }

                    // With invert set, the output is reflected about the middle of the 0 to 1
                    // scale before scaling. The cast truncates toward zero, so a p of exactly 1
                    // maps to 65535.
                    lut[i] = (ushort)((invert ? 1.0 - p : p) * imgMax);
                }
            });
        }


        /// <summary>
        /// Fills the whole table, whatever its length, with a linear ramp. Entries below the level
        /// index take the low value, entries from the window index upward take the saturation
        /// value, and those between step by a constant slope. Invert swaps the two ends, so the
        /// ramp falls from 65535 toward 0.
        /// </summary>
        public static void LinearLut(IList<ushort> lut, double relativeLevel, double relativeWindow, bool invert)
        {
            int count = lut.Count;
            int levelInt = (int)(relativeLevel * 65535);
            int windowInt = (int)(relativeWindow * 65535);

            // If level and window land on the same index, the division gives infinity. No index
            // then lies between them and the slope is never used, so the table becomes a hard step
            // at that index.
            double slope = 65535.0 / (windowInt - levelInt);

            double y0 = 0.0;
            int transitionValue = 0;
            ushort ySat = 0xffff;

            if (invert)
            {
                slope = -slope;
                y0 = 65535.0;
                transitionValue = 65535;

                ySat = 0;
            }

            for (int ix = 0; ix < count; ++ix)
            {
                double y;

                if (ix < levelInt)
                {
                    y = transitionValue;
                }
                else if (ix >= windowInt)
                {
                    y = ySat;
                }
                else
                {
                    // The ramp is accumulated rather than computed from ix, and it starts one step
                    // in. With relativeLevel 0 and relativeWindow 0.5, windowInt is 32767 and
                    // slope is about 2.00006, so entry 0 gets about 2 and entry 32766 gets about
                    // 32767 * slope, which is 65535. Inverted, entry 0 gets just under 65533.
                    y = y0 + slope;
                    y0 = y;
                }

                lut[ix] = (ushort)y;
            }
        }

        /// <summary>
        /// Returns (a, b) on the 0 to 1 scale. a comes from scanning the histogram down from 65535
        /// until more than 0.1% of the pixels have been passed. b comes from scanning up from 1
        /// until more than 0.5% have been passed, and each is shifted by a preset offset. For
        /// 1,000,000 pixels the thresholds are 1000 and 5000; if the upward scan stops at 12000 and
        /// the offset is -8000, as in every chest preset, b is 4000 / 65535, about 0.061.
        /// </summary>
        public static (double, double) GetWindowLevel(ushort[] pixels, string part, string view, ProcessingHardness hardness)
        {
            var postLutHistoParams = new double[8];
            var shrpCntBrt = new double[3];
            // Entry 0 of the presets shifts the upward scan's result and entry 1 shifts the
            // downward one. Entry 1 is 0 in every preset, so the downward result passes through
            // unchanged.
            GenerateBpData(part, view, hardness, postLutHistoParams, shrpCntBrt);
            var histogram = CalculateHistogram(pixels);
            var thresh = (int)(0.005 * pixels.Length);

            var high = (int)FindLevelAscending(histogram, thresh) + (int)postLutHistoParams[0];

            thresh = (int)(0.001 * pixels.Length);
            var low = (int)FindLevelDescending(histogram, thresh) + (int)postLutHistoParams[1];

            return (low / 65535.0, high / 65535.0);
        }

        /// <summary>
        /// Each worker counts into its own 65536-slot local histogram, so the inner loop needs no
        /// synchronization. The final delegate then merges each local histogram into the shared one
        /// with Interlocked.Add, once per worker rather than once per pixel.
        /// </summary>
        private static int[] CalculateHistogram(ushort[] pixels)
        {
            int[] histogram = new int[65536];
            int histogramLength = histogram.Length;
            Parallel.ForEach(Partitioner.Create(0, pixels.Length),
                            () => new int[histogramLength],
                            (v, _, h) =>
                            {
                                for (int i = v.Item1; i < v.Item2; i++)
                                    h[pixels[i]]++;
                                return h;
                            },
                           lh =>
                            {
                                for (int i = 0; i < histogramLength; i++)
                                    Interlocked.Add(ref histogram[i], lh[i]);
                            });
            return histogram;
        }

        /// <summary>
        /// Returns the first value whose running count, from value 1 upward, exceeds thresh. Pixels
        /// at value 0 never count toward it, and if the threshold is never exceeded the result is
        /// 65535.
        /// </summary>
        private static long FindLevelAscending(int[] histogram, int thresh)
        {
            long level = 0;
            long sum = 0;
            for (int i = 1; i <= 65535; i++)
            {
                sum = sum + histogram[i];

                level = i;

                if (sum > thresh)
                {
                    break;
                }
            }
            return level;
        }

        /// <summary>
        /// Mirror of the upward scan, running from 65535 down and including value 0; if the
        /// threshold is never exceeded the result is 0.
        /// </summary>
        private static long FindLevelDescending(int[] histogram, int thresh)
        {
            long level = 0;
            int sum = 0;
            for (int i = 65535; i >= 0; i--)
            {
                sum = sum + histogram[i];

                level = i;

                if (sum > thresh)
                {
                    break;
                }
            }
            return level;
        }

        /// <summary>
        /// Writes presets into the caller's arrays, which must hold at least eight and three
        /// entries. Matching is by lower-cased substring in a fixed order (t-spine, c-spine,
        /// l-spine, then chest), so the first part that matches wins. A view containing "lat" picks
        /// the lateral preset and any other view picks the second one. A null or unmatched part
        /// keeps the defaults set first, and any hardness other than Soft takes the non-soft
        /// branch.
        /// </summary>
        private static void GenerateBpData(string bodyPart, string bodyView, ProcessingHardness hardness, double[] postLUTRatios, double[] shrpCntBrt)
        {
            bodyPart = (bodyPart ?? string.Empty).ToLower();
            bodyView = (bodyView ?? string.Empty).ToLower();

            shrpCntBrt[0] = 0;
            shrpCntBrt[1] = 0;
            shrpCntBrt[2] = 0;

            if (hardness == ProcessingHardness.Soft)
            {
                postLUTRatios[0] = 0;
                postLUTRatios[1] = 0;
                postLUTRatios[2] = 1280;
                postLUTRatios[3] = 65280;
                postLUTRatios[4] = 0.42;
                postLUTRatios[5] = 0.30;
                postLUTRatios[6] = 0.13;
                postLUTRatios[7] = 0.10;
            }
            else
            {
                postLUTRatios[0] = 0;
                postLUTRatios[1] = 0;
                postLUTRatios[2] = 1280;
                postLUTRatios[3] = 65280;
                postLUTRatios[4] = 0.45;
                postLUTRatios[5] = 0.30;
                postLUTRatios[6] = 0.13;
                postLUTRatios[7] = 0.10;

            }
            if (bodyPart.Contains("t-spine"))
            {
                if (bodyView.Contains("lat"))
                {
                    shrpCntBrt[0] = -1.2;
                    shrpCntBrt[1] = 1.9;
                    shrpCntBrt[2] = 0;
                    if (hardness == ProcessingHardness.Soft)
                    {
                        postLUTRatios[0] = -1000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.60;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                    else
                    {
                        postLUTRatios[0] = -10000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.75;
                        postLUTRatios[5] = 0.25;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                }
                else
                {
                    shrpCntBrt[0] = -0.75;
                    shrpCntBrt[1] = 1.35;
                    shrpCntBrt[2] = 0;
                    if (hardness == ProcessingHardness.Soft)
                    {
                        postLUTRatios[0] = -5000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.50;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                    else
                    {
                        postLUTRatios[0] = -10000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.60;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                }
            }
            else if (bodyPart.Contains("c-spine"))
            {
                if (bodyView.Contains("lat"))
                {
                    shrpCntBrt[0] = -0.1;
                    shrpCntBrt[1] = 1.5;
                    shrpCntBrt[2] = 0;
                    if (hardness == ProcessingHardness.Soft)
                    {
                        postLUTRatios[0] = -5000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.50;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                    else
                    {
                        postLUTRatios[0] = -10000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.63;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                }
                else
                {
                    shrpCntBrt[0] = -0.1;
                    shrpCntBrt[1] = 1.5;
                    shrpCntBrt[2] = 0;

                    if (hardness == ProcessingHardness.Soft)
                    {
                        postLUTRatios[0] = -5000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.50;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                    else
                    {
                        postLUTRatios[0] = -10000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.60;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                }
            }
            else if (bodyPart.Contains("l-spine"))
            {
                if (bodyView.Contains("lat"))
                {
                    shrpCntBrt[0] = -1.4;
                    shrpCntBrt[1] = 2.4;
                    shrpCntBrt[2] = 0;
                    if (hardness == ProcessingHardness.Soft)
                    {
                        postLUTRatios[0] = -1000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.50;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                    else
                    {
                        postLUTRatios[0] = -10000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.63;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                }
                else
                {
                    shrpCntBrt[0] = -0.75;
                    shrpCntBrt[1] = 1.35;
                    shrpCntBrt[2] = 0;
                    if (hardness == ProcessingHardness.Soft)
                    {
                        postLUTRatios[0] = -5000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.50;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                    else
                    {
                        postLUTRatios[0] = -10000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.60;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                }
            }
            else if (bodyPart.Contains("chest"))
            {
                if (bodyView.Contains("lat"))
                {
                    shrpCntBrt[0] = -0.9;
                    shrpCntBrt[1] = 2.0;
                    shrpCntBrt[2] = 0;

                    if (hardness == ProcessingHardness.Soft)
                    {
                        postLUTRatios[0] = -8000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.58;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                    else
                    {
                        postLUTRatios[0] = -8000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.62;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                }
                else
                {
                    shrpCntBrt[0] = -0.3;
                    shrpCntBrt[1] = 0.0;
                    shrpCntBrt[2] = 0;

                    if (hardness == ProcessingHardness.Soft)
                    {
                        postLUTRatios[0] = -8000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.56;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                    else
                    {
                        postLUTRatios[0] = -8000;
                        postLUTRatios[1] = 0;
                        postLUTRatios[2] = 1280;
                        postLUTRatios[3] = 65280;
                        postLUTRatios[4] = 0.60;
                        postLUTRatios[5] = 0.30;
                        postLUTRatios[6] = 0.01;
                        postLUTRatios[7] = 0.001;
                    }
                }
            }
        }
    }
}
