using System;
using Dicom;
using DicomLibrary.Macros;

namespace DicomLibrary.Iod
{
    public class PerformedProcedureStepInformationModuleIod : IodBase
    {
    
        public PerformedProcedureStepInformationModuleIod() 
        {
        }

        public PerformedProcedureStepInformationModuleIod(DicomDataset dataset) : base(dataset)
        {
        }

        public string PerformedStationAETitle
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedStationAETitle, string.Empty);
            set => Dataset.Add(DicomTag.PerformedStationAETitle, value);
        }

        public string PerformedStationName
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedStationName, string.Empty);
            set => Dataset.Add(DicomTag.PerformedStationName, value);
        }

        public string PerformedLocation
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedLocation, string.Empty);
            set => Dataset.Add(DicomTag.PerformedLocation, value);
        }

        public DateTime PerformedProcedureStepStartDateTime
        {
            get => Dataset.GetDateTime(DicomTag.PerformedProcedureStepStartDate, DicomTag.PerformedProcedureStepStartTime);
            set
            {
                Dataset.Add(DicomTag.PerformedProcedureStepStartDate, value);
                Dataset.Add(DicomTag.PerformedProcedureStepStartTime, value);
            }
        }

        public DateTime PerformedProcedureStepEndDateTime
        {
            get => Dataset.GetDateTime(DicomTag.PerformedProcedureStepEndDate, DicomTag.PerformedProcedureStepEndTime);
            set
            {
                Dataset.Add(DicomTag.PerformedProcedureStepEndDate, value);
                Dataset.Add(DicomTag.PerformedProcedureStepEndTime, value);
            }
        }

        public string PerformedProcedureStepStatus
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedProcedureStepStatus, string.Empty);
            set => Dataset.Add(DicomTag.PerformedProcedureStepStatus, value);
        }

        public string PerformedProcedureStepID
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedProcedureStepID, string.Empty);
            set => Dataset.Add(DicomTag.PerformedProcedureStepID, value);
        }

        public string PerformedProcedureStepDescription
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedProcedureStepDescription, string.Empty);
            set => Dataset.Add(DicomTag.PerformedProcedureStepDescription, value);
        }

        public string PerformedProcedureTypeDescription
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedProcedureTypeDescription, string.Empty);
            set => Dataset.Add(DicomTag.PerformedProcedureTypeDescription, value);
        }

        public ProcedureCodeSequenceMacro ProcedureCodeSequence
        {
            get => new ProcedureCodeSequenceMacro(Dataset);
            set => Dataset.Add(value.Sequence);
        }
    }
}
