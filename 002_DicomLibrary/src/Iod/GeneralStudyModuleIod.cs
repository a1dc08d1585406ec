/*
 * Wraps the general study attributes over the dataset from IodBase: the study UID, a combined
 * study date and time, and text identifiers. String getters default to an empty string, except
 * StudyInstanceUid, which defaults to null.
 */
using System;
using Dicom;

namespace DicomLibrary.Iod
{
    public class GeneralStudyModuleIod : IodBase
    {
        public GeneralStudyModuleIod()
        {
        }

        public GeneralStudyModuleIod(DicomDataset dataset) : base(dataset)
        {

        }

        public string StudyInstanceUid
        {
            // Null, not an empty string, when the tag is absent.
            get => Dataset.GetSingleValueOrDefault<string>(DicomTag.StudyInstanceUID, null);
            set => Dataset.AddOrUpdate(DicomTag.StudyInstanceUID, value);
        }
        public DateTime StudyDateTime
        {
            // Built from both StudyDate and StudyTime; the setter writes the same DateTime to each
            // tag, and each tag keeps only its own part, the date or the time of day.
            get => Dataset.GetDateTime(DicomTag.StudyDate, DicomTag.StudyTime);
            set
            {
                Dataset.AddOrUpdate(DicomTag.StudyDate, value);
                Dataset.AddOrUpdate(DicomTag.StudyTime, value);
            }
        }
        public string ReferringPhysicianName
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.ReferringPhysicianName, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.ReferringPhysicianName, value);
        }
        public string StudyId
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.StudyID, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.StudyID, value);
        }
        public string AccessionNumber
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.AccessionNumber, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.AccessionNumber, value);
        }
        public string StudyDescription
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.StudyDescription, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.StudyDescription, value);
        }
    }
}
