using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Lanviza.Common.Utils
{
    /// <summary>
    /// Holds a frozen bitmap, so it can be handed between threads; it converts back to the bitmap
    /// wherever a BitmapSource is expected.
    /// </summary>
    public class FrozenBitmapSource
    {
        public FrozenBitmapSource(BitmapSource source)
        {
            if (source != null && !source.IsFrozen)
            {
                source = source.CanFreeze ? source : source.Clone();
                source.Freeze();
            }

            Source = source;
        }

        public BitmapSource Source { get; }

        public PixelFormat Format => Source.Format;

        public double DpiX => Source.DpiX;

        public double DpiY => Source.DpiY;

        public int PixelWidth => Source.PixelWidth;

        public int PixelHeight => Source.PixelHeight;

        public double Width => Source.Width;

        public double Height => Source.Height;

        public static implicit operator BitmapSource(FrozenBitmapSource bitmap) => bitmap?.Source;
    }
}
