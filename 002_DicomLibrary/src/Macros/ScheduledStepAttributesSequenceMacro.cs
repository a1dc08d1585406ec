/*
 * Exposes the scheduled step attributes of a performed procedure step as properties on the first
 * item of its sequence. Plain properties read the item's string tags with an empty-string default
 * and write them with AddOrUpdate. The two nested macros are built over that first item rather
 * than over the outer dataset, so their sequences live inside the scheduled step item. Every
 * property goes through Items[0], so the sequence needs at least one item: the parameterless
 * constructor supplies one, while the dataset constructor relies on the stored sequence having
 * one.
 */
using Dicom;
using DicomLibrary.Iod;

namespace DicomLibrary.Macros
{
    public class ScheduledStepAttributesSequenceMacro : SequenceIodBase
    {
        public ScheduledStepAttributesSequenceMacro() : base(DicomTag.ScheduledStepAttributesSequence)
        {
        }

        public ScheduledStepAttributesSequenceMacro(DicomDataset dataset) : base(DicomTag.ScheduledStepAttributesSequence, dataset )
        {
        }

        public string AccessionNumber
        {
            get => Sequence.Items[0].GetSingleValueOrDefault(DicomTag.AccessionNumber, string.Empty);
            set => Sequence.Items[0].AddOrUpdate(DicomTag.AccessionNumber, value);
        }

        public string StudyInstanceUID
        {
            get => Sequence.Items[0].GetSingleValueOrDefault(DicomTag.StudyInstanceUID, string.Empty);
            set => Sequence.Items[0].AddOrUpdate(DicomTag.StudyInstanceUID, value);
        }

        public string RequestedProcedureDescription
        {
            get => Sequence.Items[0].GetSingleValueOrDefault(DicomTag.RequestedProcedureDescription, string.Empty);
            set => Sequence.Items[0].AddOrUpdate(DicomTag.RequestedProcedureDescription, value);
        }

        public string RequestedProcedureID
        {
            get => Sequence.Items[0].GetSingleValueOrDefault(DicomTag.RequestedProcedureID, string.Empty);
            set => Sequence.Items[0].AddOrUpdate(DicomTag.RequestedProcedureID, value);
        }

        public string ScheduledProcedureStepDescription
        {
            get => Sequence.Items[0].GetSingleValueOrDefault(DicomTag.ScheduledProcedureStepDescription, string.Empty);
            set => Sequence.Items[0].AddOrUpdate(DicomTag.ScheduledProcedureStepDescription, value);
        }

        public string ScheduledProcedureStepID
        {
            get => Sequence.Items[0].GetSingleValueOrDefault(DicomTag.ScheduledProcedureStepID, string.Empty);
            set => Sequence.Items[0].AddOrUpdate(DicomTag.ScheduledProcedureStepID, value);
        }

        public ReferencedStudySequenceMacro ReferencedStudySequence
        {
            // A new ReferencedStudySequenceMacro is built from the first item on each read;
            // writing replaces the nested sequence inside that item.
            get => new ReferencedStudySequenceMacro(Sequence.Items[0]);
            set => Sequence.Items[0].AddOrUpdate(value.Sequence);
        }

        public ScheduledProtocolCodeSequenceMacro ScheduledProtocolCodeSequence
        {
            // Same nesting as ReferencedStudySequence: the protocol code sequence is read from and
            // stored into the first item.
            get => new ScheduledProtocolCodeSequenceMacro(Sequence.Items[0]);
            set => Sequence.Items[0].AddOrUpdate(value.Sequence);
        }

    }
}
