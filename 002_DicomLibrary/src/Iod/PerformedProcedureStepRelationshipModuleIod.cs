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
            set => Dataset.Add(DicomTag.PatientName, value);
        }

        public string PatientID
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PatientID, string.Empty);
            set => Dataset.Add(DicomTag.PatientID, value);
        }

        public DateTime PatientsBirthDateTime
        {
            get => Dataset.GetDateTime(DicomTag.PatientBirthDate, DicomTag.PatientBirthTime);
            set
            {
                Dataset.Add(DicomTag.PatientBirthDate, value);
                Dataset.Add(DicomTag.PatientBirthTime, value);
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
            set => Dataset.Add(value.Sequence);
        }

        public ReferencedPatientSequenceMacro ReferencedPatientSequence
        {
            get => new ReferencedPatientSequenceMacro(Dataset);
            set => Dataset.Add(value.Sequence);
        }
    }
}
