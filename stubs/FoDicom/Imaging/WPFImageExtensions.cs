// Stand-in for fo-dicom's WPF image extensions; the only stand-in file that touches WPF.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Dicom.Imaging
{
    public static class WPFImageExtensions
    {
        /// <summary>
        /// The rendered pixels as a Gray8 bitmap at 96 DPI.
        /// </summary>
        public static WriteableBitmap AsWriteableBitmap(this IImage image)
        {
            var bitmap = new WriteableBitmap(image.Width, image.Height, 96, 96, PixelFormats.Gray8, null);
            bitmap.WritePixels(new Int32Rect(0, 0, image.Width, image.Height), image.Pixels, image.Width, 0);
            return bitmap;
        }
    }
}
