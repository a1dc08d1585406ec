namespace DicomLibrary
{
    using System;
    using Dicom;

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

            var dataModified = true;

            if (dataset.TryGetSequence(DicomTag.VOILUTSequence, out var sequence))
            {
                if (sequence.Items.Count == 0)
                {
                    dataset.Remove(DicomTag.VOILUTSequence);
                    dataModified = false;
                }
            }

            if (dataset.TryGetValues<ushort>(DicomTag.Rows, out var rows))
            {
                if (rows.Length > 1)
                {
                    dataset.Remove(DicomTag.Rows);
                    dataset.Add(DicomTag.Rows, rows[0]);
                    dataModified = false;
                }
            }

            return dataModified;
        }
    }
}
