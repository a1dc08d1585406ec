// Stand-in for fo-dicom's ImageManager: records which image back end the program chose. The
// rendered IImage is back-end neutral, so the choice changes nothing here.
namespace Dicom.Imaging
{
    public abstract class ImageManager
    {
        internal static ImageManager Implementation { get; private set; }

        public static void SetImplementation(ImageManager implementation) => Implementation = implementation;
    }

    public sealed class WPFImageManager : ImageManager
    {
        public static readonly WPFImageManager Instance = new WPFImageManager();

        private WPFImageManager()
        {
        }
    }
}
