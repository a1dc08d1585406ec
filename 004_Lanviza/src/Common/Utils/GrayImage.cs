using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Lanviza.Common.Utils
{
    /// <summary>
    /// 16-bit grayscale pixels, row by row, with the image size.
    /// </summary>
    public class GrayImage
    {
        public GrayImage(FrozenBitmapSource bitmap)
        {
            BitmapSource source = bitmap;
            if (source.Format != PixelFormats.Gray16)
                source = new FormatConvertedBitmap(source, PixelFormats.Gray16, null, 0);

            Width = source.PixelWidth;
            Height = source.PixelHeight;
            Pixels = new ushort[Width * Height];
            source.CopyPixels(Pixels, Width * 2, 0);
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

        public FrozenBitmapSource GetBitmap(double dpiX, double dpiY) =>
            ImageUtils.MakeBitmap(Width, Height, PixelFormats.Gray16, Pixels, Width * 2, dpiX, dpiY);

        public FrozenBitmapSource GetBitmap(double dpi) => GetBitmap(dpi, dpi);
    }
}
