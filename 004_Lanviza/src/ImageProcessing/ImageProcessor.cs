using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Lanviza.Common.Utils;

namespace Lanviza.ImageProcessing
{
    public static class ImageProcessor
    {
        /// <summary>
        /// A new frozen 16-bit gray bitmap of the same size and DPI, each pixel p replaced by lut[p];
        /// it runs on the calling thread, so the dispatcher is not needed.
        /// </summary>
        public static BitmapSource ApplyLUT(Dispatcher dispatcher, BitmapSource image, ushort[] lut)
        {
            return LutUtils.Apply(image.ToFrozen(), lut);
        }

        /// <summary>
        /// Pixel counts of the 256 levels of an 8-bit gray bitmap.
        /// </summary>
        public static double[] CalculateHistogram(BitmapSource image)
        {
            var pixels = new byte[image.PixelWidth * image.PixelHeight];
            image.CopyPixels(pixels, image.PixelWidth, 0);

            var histogram = new double[256];
            foreach (var pixel in pixels)
                histogram[pixel]++;
            return histogram;
        }
    }
}
