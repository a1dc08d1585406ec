/*
 * Null-object stitcher shared through Default: FindStitchOffset completes at once with (-1, -1),
 * and Stitch ignores the offsets and the flag and returns Image1 unchanged. Image1 and Image2 live
 * on this one shared instance, so every user of Default sees the same values.
 */
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Lanviza.Common.Interfaces
{
    public class EmptyStitchingProcessor : IStitchingProcessor
    {
        private EmptyStitchingProcessor()
        {
        }

        public static readonly IStitchingProcessor Default = new EmptyStitchingProcessor();
        public BitmapSource Image1 { get; set; }
        public BitmapSource Image2 { get; set; }

        public Task<(int offsetX, int offsetY)> FindStitchOffset()
        {
            return Task.FromResult((-1, -1));
        }

        public Task<BitmapSource> Stitch(int offsetX, int offsetY, bool useLinearApproximation = true)
        {
            return Task.FromResult(Image1);
        }
    }
}
