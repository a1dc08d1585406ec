/*
 * Wraps the general series attributes over the dataset from IodBase, with the series date and time
 * split across two tags behind one DateTime property. String getters fall back to an empty string,
 * except SeriesInstanceUid, which falls back to null. SeriesNumber has no fallback.
 */
using System;
using Dicom;

namespace DicomLibrary.Iod
{
    public class GeneralSeriesModuleIod : IodBase
    {
        public GeneralSeriesModuleIod()
        {
        }

        public GeneralSeriesModuleIod(DicomDataset dataset) : base(dataset)
        {
        }

        public string Modality
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.Modality, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.Modality, value);
        }
        public string SeriesInstanceUid
        {
            // Defaults to null rather than an empty string, so an absent UID reads as null.
            get => Dataset.GetSingleValueOrDefault<string>(DicomTag.SeriesInstanceUID, null);
            set => Dataset.AddOrUpdate(DicomTag.SeriesInstanceUID, value);
        }
        public int SeriesNumber
        {
            get => Dataset.GetSingleValue<int>(DicomTag.SeriesNumber);
            set => Dataset.AddOrUpdate(DicomTag.SeriesNumber, value);
        }

        public string Laterality
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.Laterality, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.Laterality, value);
        }

        public string PatientPosition
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PatientPosition, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.PatientPosition, value);
        }

        public DateTime SeriesDateTime
        {
            // Combines the date tag and the time tag into one DateTime through the library's
            // GetDateTime.
            get => Dataset.GetDateTime(DicomTag.SeriesDate, DicomTag.SeriesTime);
            set
            {
                // The same DateTime is written to both tags: SeriesDate keeps its date part and
                // SeriesTime its time of day, so a value at 14:30 puts 14:30 into the time tag.
                Dataset.AddOrUpdate(DicomTag.SeriesDate, value);
                Dataset.AddOrUpdate(DicomTag.SeriesTime, value);
            }
        }
        public string SeriesDescription
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.SeriesDescription, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.SeriesDescription, value);
        }
    }
}
