/*
 * Holds one grayscale frame with its DICOM image attributes. Only pixels, size, comments and type
 * come from the constructor; the rest keep the defaults set on the properties.
 */
using System;
using System.Text;

namespace Lanviza.Core
{
    public class Image
    {
        /// <summary>
        /// These initializers run before the constructor body, which then overwrites Pixels, Width,
        /// Height and Comments.
        /// </summary>
        public ushort[] Pixels { get; } = new ushort[4];
        public ushort Width { get;  } = 2;
        public ushort Height { get; } = 2;
        public ImageEncoding Encoding { get;} = new ImageEncoding();
        public int InstanceNumber { get; } = 1;
        public LongText Comments { get; } = new LongText(string.Empty);
        public UnlimitedText FilterDescription { get; } = new UnlimitedText(string.Empty);
        public LossyCompressionCodeString Compression { get; } = new LossyCompressionCodeString(LossyCompression.None);
        public short PixelIntensityRelationshipSign { get; } = -1;
        public decimal RescaleSlope { get; } = 1m;
        public PixelIntensityRelatioshipCodeString PixelIntensityRelatioship { get; } = new PixelIntensityRelatioshipCodeString(PixelIntensityRelationship.Linear);
        /// <summary>
        /// A center of 32768 with a width of 65536 spans the whole unsigned 16-bit range, matching
        /// the 16 stored bits in ImageEncoding.
        /// </summary>
        public decimal WindowCenter { get; } = 32768m;
        public decimal WindowWidth { get; } = 65536m;
        public RescaleTypeLongString RescaleType { get; } = new RescaleTypeLongString(Lanviza.Core.RescaleType.Unspecified);

        public Image(ushort[] pixels, ushort width, ushort height, LongText comments, ImageType imageType)
        {
            Pixels = pixels ?? throw new ArgumentNullException(nameof(pixels));
            Width = width;
            Height = height;
            Comments = comments ?? throw new ArgumentNullException(nameof(comments));
            Type = imageType;
        }

        public ImageType Type { get; }

        /// <summary>
        /// Has no initializer or setter, so it is always 0.
        /// </summary>
        public decimal RescaleIntercept { get; }
    }
}
