/*
 * Fixed pixel layout of one 16-bit monochrome sample per pixel with high bit 15.
 * PixelRepresentation stays at its enum default.
 */
namespace Lanviza.Core
{
    public class ImageEncoding
    {
        public PixelRepresentation PixelRepresentation { get; }
        public PhotometricInterpretation PhotometricInterpretation { get; } = PhotometricInterpretation.MONOCHROME2;
        public ushort BitsAllocated { get; } = 16;
        public ushort BitsStored { get; } = 16;
        public ushort HighBit { get; } = 15;
        public ushort SamplesPerPixel { get; } = 1;
    }
}
