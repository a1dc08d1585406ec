/*
 * Null-object detector shared through Default: the body threshold is always -1, and the mask is
 * the whole image, so a 1024×768 bitmap yields Rect(0, 0, 1024, 768).
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Lanviza.Common.Interfaces
{
    public class EmptyCollimationMaskDetector : ICollimationMaskDetector
    {
        private EmptyCollimationMaskDetector()
        {
        }

        public static readonly ICollimationMaskDetector Default = new EmptyCollimationMaskDetector();

        public int CalculateBodyThreshold(BitmapSource bitmap)
        {
            return -1;
        }

        public Rect Detect(BitmapSource bitmap)
        {
            return new Rect(new Size(bitmap.PixelWidth, bitmap.PixelHeight));
        }
    }
}
