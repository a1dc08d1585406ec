// Stand-in for fo-dicom's DicomImage: size, colour model and a plain 8-bit grayscale render of
// frame 0 of uncompressed pixel data.
using System;
using System.IO;
using System.Linq;

namespace Dicom.Imaging
{
    public class DicomImage
    {
        private readonly DicomDataset _dataset;
        private readonly DicomPixelData _pixelData;

        public DicomImage(DicomDataset dataset)
        {
            _dataset = dataset ?? throw new ArgumentNullException(nameof(dataset));
            _pixelData = DicomPixelData.Create(dataset);
        }

        public int Width => _pixelData.Width;

        public int Height => _pixelData.Height;

        public bool IsGrayscale => PhotometricInterpretation == "MONOCHROME1" || PhotometricInterpretation == "MONOCHROME2";

        private string PhotometricInterpretation => _dataset.GetSingleValueOrDefault(DicomTag.PhotometricInterpretation, string.Empty);

        /// <summary>
        /// Renders frame 0 to 8 bits. Gray samples are masked to BitsStored (sign-extended when
        /// signed), rescaled, then mapped through the data set's window, or through their min–max
        /// range without one; MONOCHROME1 is inverted. Three samples are rendered as their luma.
        /// </summary>
        public IImage RenderImage()
        {
            // Only frame 0 is rendered here, unlike fo-dicom, whose RenderImage takes the frame
            // number as an argument.
            var frame = _pixelData.GetFrame(0).Data;
            var bytesPerSample = _pixelData.BitsAllocated / 8;
            if (_pixelData.BitsAllocated % 8 != 0 || bytesPerSample < 1 || bytesPerSample > 4)
                throw new NotSupportedException($"{_pixelData.BitsAllocated} bits allocated are not rendered.");
            var samples = _pixelData.SamplesPerPixel;
            if (samples != 1 && samples != 3)
                throw new NotSupportedException($"{samples} samples per pixel are not rendered.");
            var count = Width * Height;
            if (frame.Length < count * samples * bytesPerSample)
                throw new InvalidDataException("The pixel data is shorter than the image.");

            var values = new double[count];
            double low, high;
            if (samples == 1)
            {
                var slope = (double)_dataset.GetSingleValueOrDefault(DicomTag.RescaleSlope, 1m);
                var intercept = (double)_dataset.GetSingleValueOrDefault(DicomTag.RescaleIntercept, 0m);
                for (var i = 0; i < count; i++)
                    values[i] = Sample(frame, i * bytesPerSample, bytesPerSample) * slope + intercept;
                var center = _dataset.GetSingleValueOrDefault<decimal?>(DicomTag.WindowCenter, null);
                var width = _dataset.GetSingleValueOrDefault<decimal?>(DicomTag.WindowWidth, null);
                if (center.HasValue && width > 0)
                {
                    low = (double)(center.Value - width.Value / 2);
                    high = (double)(center.Value + width.Value / 2);
                }
                else
                {
                    low = count == 0 ? 0 : values.Min();
                    high = count == 0 ? 0 : values.Max();
                }
            }
            else
            {
                // Colour data comes out gray in this stub, whereas fo-dicom renders RGB images in
                // colour.
                for (var i = 0; i < count; i++)
                {
                    double Channel(int c) => Sample(frame, (_pixelData.IsPlanar ? c * count + i : i * 3 + c) * bytesPerSample, bytesPerSample);
                    values[i] = 0.299 * Channel(0) + 0.587 * Channel(1) + 0.114 * Channel(2);
                }
                low = 0;
                high = Math.Pow(2, _pixelData.BitsStored) - 1;
            }

            var invert = PhotometricInterpretation == "MONOCHROME1";
            var pixels = new byte[count];
            for (var i = 0; i < count; i++)
            {
                var level = high > low ? (values[i] - low) / (high - low) * 255 : values[i] > low ? 255 : 0;
                var gray = (byte)Math.Round(Math.Max(0, Math.Min(255, level)));
                pixels[i] = invert ? (byte)(255 - gray) : gray;
            }
            return new RenderedImage(Width, Height, pixels);
        }

        /// <summary>
        /// One stored sample: the BitsStored bits that end at HighBit, sign-extended when signed.
        /// </summary>
        private long Sample(byte[] frame, int offset, int size)
        {
            ulong raw = 0;
            for (var b = 0; b < size; b++)
                raw |= (ulong)frame[offset + b] << (8 * b);
            int stored = _pixelData.BitsStored;
            raw = (raw >> Math.Max(0, _pixelData.HighBit + 1 - stored)) & ((1UL << stored) - 1);
            if (_pixelData.IsSigned && (raw & (1UL << (stored - 1))) != 0)
                return (long)raw - (1L << stored);
            return (long)raw;
        }
    }
}
