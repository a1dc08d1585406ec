/*
 * Wraps the performed procedure step information attributes over the dataset from IodBase: station
 * and location strings, start and end times, status, ID, descriptions and the procedure code
 * sequence. String getters return an empty string when a tag is absent. Each start and end time is
 * one DateTime property split over a date tag and a time tag. The procedure code sequence is
 * exposed as a macro built afresh on each read.
 */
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
            set => Dataset.AddOrUpdate(DicomTag.PerformedStationAETitle, value);
        }

        public string PerformedStationName
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedStationName, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.PerformedStationName, value);
        }

        public string PerformedLocation
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedLocation, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.PerformedLocation, value);
        }

        public DateTime PerformedProcedureStepStartDateTime
        {
            get => Dataset.GetDateTime(DicomTag.PerformedProcedureStepStartDate, DicomTag.PerformedProcedureStepStartTime);
            set
            {
                // Writes the same DateTime to both tags: the date tag keeps its calendar day and
                // the time tag its time of day. The getter reads the pair back as one value.
                Dataset.AddOrUpdate(DicomTag.PerformedProcedureStepStartDate, value);
                Dataset.AddOrUpdate(DicomTag.PerformedProcedureStepStartTime, value);
            }
        }

        public DateTime PerformedProcedureStepEndDateTime
        {
            // Same pairing as the start value, using the end date and end time tags.
            get => Dataset.GetDateTime(DicomTag.PerformedProcedureStepEndDate, DicomTag.PerformedProcedureStepEndTime);
            set
            {
                Dataset.AddOrUpdate(DicomTag.PerformedProcedureStepEndDate, value);
                Dataset.AddOrUpdate(DicomTag.PerformedProcedureStepEndTime, value);
            }
        }

        public string PerformedProcedureStepStatus
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedProcedureStepStatus, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.PerformedProcedureStepStatus, value);
        }

        public string PerformedProcedureStepID
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedProcedureStepID, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.PerformedProcedureStepID, value);
        }

        public string PerformedProcedureStepDescription
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedProcedureStepDescription, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.PerformedProcedureStepDescription, value);
        }

        public string PerformedProcedureTypeDescription
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.PerformedProcedureTypeDescription, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.PerformedProcedureTypeDescription, value);
        }

        public ProcedureCodeSequenceMacro ProcedureCodeSequence
        {
            // Each read builds a new macro from the sequence held in Dataset under this macro's
            // tag; the setter replaces that sequence with the one the given macro holds.
            get => new ProcedureCodeSequenceMacro(Dataset);
            set => Dataset.AddOrUpdate(value.Sequence);
        }
    }
}
