// Stand-in for fo-dicom's DicomPixelData: the pixel module and the frames of uncompressed pixel
// data.
using System;
using System.IO;
using Dicom.IO.Buffer;

namespace Dicom.Imaging
{
    public class DicomPixelData
    {
        private readonly DicomDataset _dataset;

        private DicomPixelData(DicomDataset dataset)
        {
            _dataset = dataset ?? throw new ArgumentNullException(nameof(dataset));
        }

        /// <summary>
        /// Create returns this one class for any data set here, whereas fo-dicom also takes an
        /// optional new-pixel-data flag and returns a subclass for the way the pixel data is
        /// stored.
        /// </summary>
        public static DicomPixelData Create(DicomDataset dataset) => new DicomPixelData(dataset);

        /// <summary>
        /// True when Lossy Image Compression (0028,2110) is "01".
        /// </summary>
        public bool IsLossy => _dataset.GetSingleValueOrDefault(DicomTag.LossyImageCompression, string.Empty) == "01";

        public ushort BitsAllocated => _dataset.GetSingleValueOrDefault<ushort>(DicomTag.BitsAllocated, 0);

        public ushort BitsStored => _dataset.GetSingleValueOrDefault(DicomTag.BitsStored, BitsAllocated);

        internal ushort HighBit => _dataset.GetSingleValueOrDefault(DicomTag.HighBit, (ushort)(BitsStored - 1));

        internal bool IsSigned => _dataset.GetSingleValueOrDefault(DicomTag.PixelRepresentation, 0) == 1;

        internal int Width => _dataset.GetSingleValueOrDefault(DicomTag.Columns, 0);

        internal int Height => _dataset.GetSingleValueOrDefault(DicomTag.Rows, 0);

        internal int SamplesPerPixel => _dataset.GetSingleValueOrDefault(DicomTag.SamplesPerPixel, 1);

        internal bool IsPlanar => _dataset.GetSingleValueOrDefault(DicomTag.PlanarConfiguration, 0) == 1;

        /// <summary>
        /// The bytes of one frame; the last frame may come out short when the pixel data is.
        /// </summary>
        public IByteBuffer GetFrame(int frame)
        {
            if (!_dataset.TryGetValues<byte[]>(DicomTag.PixelData, out var values) || values.Length == 0)
                throw new InvalidDataException("The data set has no pixel data.");
            var data = values[0];
            var frameSize = ((long)Width * Height * SamplesPerPixel * BitsAllocated + 7) / 8;
            var frames = _dataset.GetSingleValueOrDefault(DicomTag.NumberOfFrames, 1);
            var offset = frame * frameSize;
            if (frame < 0 || frame >= frames || offset >= data.Length)
                throw new ArgumentOutOfRangeException(nameof(frame), $"Frame {frame} is not in the pixel data.");
            var bytes = new byte[Math.Min(frameSize, data.Length - offset)];
            Buffer.BlockCopy(data, (int)offset, bytes, 0, bytes.Length);
            return new MemoryByteBuffer(bytes);
        }
    }
}
