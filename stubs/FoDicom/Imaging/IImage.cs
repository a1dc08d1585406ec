// Stand-in for fo-dicom's IImage: a rendered image of 8-bit gray pixels, row by row.
namespace Dicom.Imaging
{
    public interface IImage
    {
        int Width { get; }

        int Height { get; }

        byte[] Pixels { get; }
    }

    internal sealed class RenderedImage : IImage
    {
        public RenderedImage(int width, int height, byte[] pixels)
        {
            Width = width;
            Height = height;
            Pixels = pixels;
        }

        public int Width { get; }

        public int Height { get; }

        public byte[] Pixels { get; }
    }
}
