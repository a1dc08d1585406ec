/*
 * Extends Study with scheduled-procedure fields that the constructor reads once. Most of them come
 * from the first item of the Scheduled Procedure Step Sequence, with top-level fallbacks for
 * Modality and RequestedProcedureDescription. The body part is taken from one of three places,
 * chosen by the caller's BodyPartExaminedSource. Inherited properties still read the dataset on
 * each access, while the values set here stay fixed after construction. ToString merges both sets
 * into one line.
 */
using System;
using System.Text;
using Dicom;
using NLog;

namespace DicomLibrary
{
    public class Case : Study
    {
        /// <summary>
        /// Scheduled performing physician from the first step item. It stays null when there is no
        /// step item, which makes PerformingPhysician fall back to the base lookup.
        /// </summary>
        private readonly string _performingPhysician;

        /// <summary>
        /// The base constructor runs first, so a null dataset throws ArgumentNullException there
        /// before any sequence is read. Without a step item, the step-only string properties stay
        /// null and ScheduledDateTime stays DateTime.MinValue.
        /// </summary>
        public Case(DicomDataset dataset, BodyPartExaminedSource bodyPartExaminedSource, Encoding encoding) : base(dataset, encoding)
        {
            if (dataset.TryGetSequence(DicomTag.ScheduledProcedureStepSequence, out var dicomSequence))
            {
                // Only the first item is used, and a sequence that is present but empty is treated
                // the same as a missing one.
                if (dicomSequence.Items.Count > 0)
                {
                    var sequenceDataset = dicomSequence.Items[0];

                    ScheduledDateTime = sequenceDataset.GetDateTime(DicomTag.ScheduledProcedureStepStartDate, DicomTag.ScheduledProcedureStepStartTime);
                    ScheduledProcedureStepDescription = sequenceDataset.GetSingleValueOrDefault<string>(DicomTag.ScheduledProcedureStepDescription, string.Empty);
                    RequestedProcedureDescription = sequenceDataset.GetSingleValueOrDefault<string>(DicomTag.RequestedProcedureDescription, string.Empty);
                    ScheduledProcedureStepId = sequenceDataset.GetSingleValueOrDefault<string>(DicomTag.ScheduledProcedureStepID, string.Empty);
                    RequestedProcedureId = sequenceDataset.GetSingleValueOrDefault<string>(DicomTag.RequestedProcedureID, string.Empty);
                    Modality = sequenceDataset.GetSingleValueOrDefault<string>(DicomTag.Modality, string.Empty);
                    _performingPhysician = sequenceDataset.GetSingleValueOrDefault<string>(DicomTag.ScheduledPerformingPhysicianName, string.Empty);
                }
            }
            // Falls back when the step item had no Modality or was missing. The default here is
            // null, so Modality ends up null, not empty, when neither place has it.
            if (string.IsNullOrEmpty(Modality))
                Modality = dataset.GetSingleValueOrDefault<string>(DicomTag.Modality, null);
            // Same fallback for the description, but this default is an empty string, so the
            // property is never null after this step.
            if (string.IsNullOrEmpty(RequestedProcedureDescription))
            {
                RequestedProcedureDescription = dataset.GetSingleValueOrDefault<string>(DicomTag.RequestedProcedureDescription, string.Empty);
            }

            // Stays empty when the chosen source has no value, or when the source matches none of
            // the three branches below.
            var bodyPartExamined = string.Empty;
            if (bodyPartExaminedSource == BodyPartExaminedSource.RequestedProcedureCodeSequenceCodeValue)
            {
                // Only the first code item counts, and its CodeValue is stored as is, so
                // BodyPartExamined then holds a code value.
                if (dataset.TryGetSequence(DicomTag.RequestedProcedureCodeSequence, out var requestedProcedureCodeSequence) && requestedProcedureCodeSequence.Items.Count > 0)
                {
                    bodyPartExamined = requestedProcedureCodeSequence.Items[0].GetSingleValueOrDefault<string>(DicomTag.CodeValue, string.Empty);
                }
            }
            else if (bodyPartExaminedSource == BodyPartExaminedSource.ProcedureCodeSequenceCodeValue)
            {
                if (dataset.TryGetSequence(DicomTag.ProcedureCodeSequence, out var procedureCodeSequence) && procedureCodeSequence.Items.Count > 0)
                {
                    bodyPartExamined = procedureCodeSequence.Items[0].GetSingleValueOrDefault<string>(DicomTag.CodeValue, string.Empty);
                }
            }
            else if (bodyPartExaminedSource == BodyPartExaminedSource.BodyPartExamined)
            {
                bodyPartExamined = dataset.GetSingleValueOrDefault<string>(DicomTag.BodyPartExamined, string.Empty);
            }

            BodyPartExamined = bodyPartExamined;
        }

        /// <summary>
        /// The two IDs are the only Case-level properties with public setters; the rest can be
        /// assigned only in the constructor.
        /// </summary>
        public string RequestedProcedureId
        {
            get; set;
        }
        public string ScheduledProcedureStepId
        {
            get; set;
        }
        public DateTime ScheduledDateTime
        {
            get;
        }
        public string Modality
        {
            get;
        }
        public string BodyPartExamined
        {
            get;
        }
        public string ScheduledProcedureStepDescription
        {
            get;
        }
        public string RequestedProcedureDescription
        {
            get;
        }
        /// <summary>
        /// Prefers the step's scheduled performing physician. When that is null or empty, the base
        /// rule applies: top-level PerformingPhysicianName, then the first step item's
        /// PerformingPhysicianName, else empty.
        /// </summary>
        public override string PerformingPhysician => string.IsNullOrEmpty(_performingPhysician) ? base.PerformingPhysician : _performingPhysician;

        public override string ToString()
        {
            // The StudyDescription label prints ScheduledProcedureStepDescription, not the base
            // StudyDescription. DateOfBirth and ScheduledDateTime are formatted with the current
            // culture.
            var response =
                $"PatientId: {PatientId}, PatientName: {PatientName}, PatientSex: {PatientSex}, DateOfBirth: {DateOfBirth}, AccessionNumber: {AccessionNumber}, StudyInstanceUID: {StudyInstanceUid}, ScheduledDateTime: {ScheduledDateTime}, StudyDescription: {ScheduledProcedureStepDescription}, Modality: {Modality}, BodyPartExamined: {BodyPartExamined}";
            return response;
        }
    }
}
