namespace DicomLibrary
{
    using System;
    using Dicom;
    using Lanviza.Common.Utils;

    public static class Utils
    {
        /// <summary>
        ///     Correct common incorrect values following DICOM standards.
        /// </summary>
        /// <param name="dataset">Dicom data set containing the tags to be corrected.</param>
        public static bool EnsureDicomConventions(this DicomDataset dataset)
        {
            if (dataset == null)
            {
                throw new ArgumentNullException(nameof(dataset));
            }

            var dataModified = false;

            if (dataset.TryGetSequence(DicomTag.VOILUTSequence, out var sequence))
            {
                if (sequence.Items.Count == 0)
                {
                    dataset.Remove(DicomTag.VOILUTSequence);
                    dataModified = true;
                }
            }

            if (dataset.TryGetValues<ushort>(DicomTag.Rows, out var rows))
            {
                if (rows.Length > 1)
                {
                    dataset.Remove(DicomTag.Rows);
                    dataset.Add(DicomTag.Rows, rows[0]);
                    dataModified = true;
                }
            }

            return dataModified;
        }

        /// <summary>
        ///     The display window of a raw grayscale image as fractions of the 16-bit range, and whether it is shown
        ///     inverted (MONOCHROME1): the inverse of how the product writes WindowCenter and WindowWidth. Without a
        ///     window the full range is used; a rendered (non-raw) image already has its window and polarity.
        /// </summary>
        public static (double high, double low, bool invert) GetLutParameters(DicomImageHost image)
        {
            if (!image.IsRawGrayscale())
            {
                return (1.0, 0.0, false);
            }

            var invert = image.Dataset.GetSingleValueOrDefault(DicomTag.PhotometricInterpretation, string.Empty) == "MONOCHROME1";
            var center = image.Dataset.GetValueOrDefault<decimal?>(DicomTag.WindowCenter, 0, null);
            var width = image.Dataset.GetValueOrDefault<decimal?>(DicomTag.WindowWidth, 0, null);
            if (center == null || width == null)
            {
                return (1.0, 0.0, invert);
            }

            return ((double)((center.Value + width.Value / 2) / ushort.MaxValue), (double)((center.Value - width.Value / 2) / ushort.MaxValue), invert);
        }

        /// <summary>
        ///     A linear LUT over the whole 16-bit range from level (lower fraction) up to window (upper fraction).
        /// </summary>
        public static ushort[] GenerateLinearLut(double window, double level, bool invert)
        {
            var lut = new ushort[65536];
            LutUtils.LinearLut(lut, level, window, invert);
            return lut;
        }
    }
}
