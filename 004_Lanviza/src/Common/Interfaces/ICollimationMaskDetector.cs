/*
 * Works on a bitmap: one method returns an integer threshold, the other a detected rectangle.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Lanviza.Common.Interfaces
{
    public interface ICollimationMaskDetector
    {
        int CalculateBodyThreshold(BitmapSource bitmap);

        Rect Detect(BitmapSource bitmap);
    }
}
