/*
 * Holds 16-bit gray pixels, either copied out of a frozen bitmap through ImageUtils or taken as a
 * given array, and turns them back into a frozen Gray16 bitmap.
 */
using System.Windows.Media;

namespace Lanviza.Common.Utils
{
    /// <summary>
    /// 16-bit grayscale pixels, row by row, with the image size.
    /// </summary>
    public class GrayImage
    {
        public GrayImage(FrozenBitmapSource bitmap)
        {
            (var width, var height, var pixels) = ImageUtils.CopyImageToBuffer(bitmap);
            Width = width;
            Height = height;
            Pixels = pixels;
        }

        public GrayImage(ushort[] pixels, int width, int height)
        {
            Pixels = pixels;
            Width = width;
            Height = height;
        }

        public ushort[] Pixels { get; }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// The stride is Width * 2 because each Gray16 pixel takes two bytes, so a 100-pixel row is
        /// 200 bytes.
        /// </summary>
        public FrozenBitmapSource GetBitmap(double dpiX, double dpiY) =>
            ImageUtils.MakeBitmap(Width, Height, PixelFormats.Gray16, Pixels, Width * 2, dpiX, dpiY);

        public FrozenBitmapSource GetBitmap(double dpi) => GetBitmap(dpi, dpi);
    }
}
