/*
 * Wraps the performed procedure step relationship attributes, all over the dataset from IodBase:
 * patient name, ID and sex, a combined birth date and time, and two sequence macros. Strings
 * default to empty when absent. The sequence properties build a new macro over the dataset on each
 * read and replace the dataset's sequence on write.
 */
using System;
using Dicom;
using DicomLibrary.Macros;

namespace DicomLibrary.Iod
{
    public class PerformedProcedureStepRelationshipModuleIod : IodBase
    {

        public PerformedProcedureStepRelationshipModuleIod()
        {
        }

        public PerformedProcedureStepRelationshipModuleIod(DicomDataset dataset) : base(dataset)
        {
        }

        public string PatientName
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PatientName, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.PatientName, value);
        }

        public string PatientID
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PatientID, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.PatientID, value);
        }

        public DateTime PatientsBirthDateTime
        {
            get => Dataset.GetDateTime(DicomTag.PatientBirthDate, DicomTag.PatientBirthTime);
            set
            {
                // One DateTime fills both tags: its day goes to PatientBirthDate and its time of
                // day to PatientBirthTime.
                Dataset.AddOrUpdate(DicomTag.PatientBirthDate, value);
                Dataset.AddOrUpdate(DicomTag.PatientBirthTime, value);
            }
        }

        public string PatientSex
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PatientSex, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.PatientSex, value);
        }

        public ScheduledStepAttributesSequenceMacro ScheduledStepAttributesSequence
        {
            get => new ScheduledStepAttributesSequenceMacro(Dataset);
            set => Dataset.AddOrUpdate(value.Sequence);
        }

        public ReferencedPatientSequenceMacro ReferencedPatientSequence
        {
            get => new ReferencedPatientSequenceMacro(Dataset);
            set => Dataset.AddOrUpdate(value.Sequence);
        }
    }
}
