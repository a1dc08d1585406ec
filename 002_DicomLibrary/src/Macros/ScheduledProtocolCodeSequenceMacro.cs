/*
 * Exposes the code value, scheme designator, scheme version and code meaning of a protocol code as
 * string properties on the first item of the ScheduledProtocolCodeSequence. Every property reads
 * and writes Items[0] only, so further items are ignored and an empty sequence has no item to
 * index.
 */
using Dicom;
using DicomLibrary.Iod;

namespace DicomLibrary.Macros
{
    public class ScheduledProtocolCodeSequenceMacro : SequenceIodBase
    {
        public ScheduledProtocolCodeSequenceMacro() : base(DicomTag.ScheduledProtocolCodeSequence)
        {
        }
        /// <summary>
        /// Takes the sequence from the given dataset, which is a sequence item when this macro is
        /// built by the scheduled step attributes macro.
        /// </summary>
        public ScheduledProtocolCodeSequenceMacro(DicomDataset dataset) :
            base(DicomTag.ScheduledProtocolCodeSequence, dataset)
        {
        }

        public string CodeValue
        {
            get => Sequence.Items[0].GetSingleValueOrDefault(DicomTag.CodeValue, string.Empty);
            set => Sequence.Items[0].AddOrUpdate(DicomTag.CodeValue, value);
        }

        public string CodingSchemeDesignator
        {
            get => Sequence.Items[0].GetSingleValueOrDefault(DicomTag.CodingSchemeDesignator, string.Empty);
            set => Sequence.Items[0].AddOrUpdate(DicomTag.CodingSchemeDesignator, value);
        }

        public string CodingSchemeVersion
        {
            get => Sequence.Items[0].GetSingleValueOrDefault(DicomTag.CodingSchemeVersion, string.Empty);
            set => Sequence.Items[0].AddOrUpdate(DicomTag.CodingSchemeVersion, value);
        }

        public string CodeMeaning
        {
            get => Sequence.Items[0].GetSingleValueOrDefault(DicomTag.CodeMeaning, string.Empty);
            set => Sequence.Items[0].AddOrUpdate(DicomTag.CodeMeaning, value);
        }        

    }
}
