/*
 * Report image that holds encoded bytes and a display width and height.
 */
namespace Lanviza.Services.Reports
{
    public class Image : ReportElement
    {
        private readonly byte[] _encodedImage;

        public Image(byte[] encodedImage, int width, int height)
        {
            _encodedImage = encodedImage;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Returns the stored array itself, so changes made by the caller alter the image; Width
        /// and Height are not checked against the data.
        /// </summary>
        public byte[] GetEncodedImage() => _encodedImage;

        public int Width { get; }

        public int Height { get; }
    }
}
