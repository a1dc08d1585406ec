/*
 * Takes two bitmaps in Image1 and Image2; FindStitchOffset yields an x and y offset, and Stitch
 * combines them at a given offset.
 */
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Lanviza.Common.Interfaces
{
    public interface IStitchingProcessor
    {
        BitmapSource Image1 { get; set; }

        BitmapSource Image2 { get; set; }

        Task<(int offsetX, int offsetY)> FindStitchOffset();

        Task<BitmapSource> Stitch(int offsetX, int offsetY, bool useLinearApproximation = true);
    }
}
