/*
 * Wraps the Performed Protocol Code Sequence as a coded entry, exposing the code value, scheme
 * designator, scheme version and meaning of the sequence's first item as string properties. Reads
 * fall back to an empty string when a tag is absent; writes add the tag or replace its value in
 * that same item.
 */
namespace DicomLibrary.Macros
{
    using Dicom;
    using DicomLibrary.Iod;

    /// <summary>
    ///     PerformedProtocolCodeSequence Module/Macro.
    /// </summary>
    /// <remarks>PS3.3 C.4.16.1</remarks>
    public class PerformedProtocolCodeSequenceMacro : SequenceIodBase
    {
        public PerformedProtocolCodeSequenceMacro()
            : base(DicomTag.PerformedProtocolCodeSequence)
        {
        }

        public PerformedProtocolCodeSequenceMacro(DicomDataset dataset)
            : base(DicomTag.PerformedProtocolCodeSequence, dataset)
        {
        }

        public string CodeValue
        {
            // Item 0 is indexed directly, so the sequence must already hold at least one item
            // before any property is read.
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.CodeValue, string.Empty);
            // Setting writes only into the first item; any later items stay untouched.
            set => this.Sequence.Items[0].AddOrUpdate(DicomTag.CodeValue, value);
        }

        public string CodingSchemeDesignator
        {
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.CodingSchemeDesignator, string.Empty);
            set => this.Sequence.Items[0].AddOrUpdate(DicomTag.CodingSchemeDesignator, value);
        }

        public string CodingSchemeVersion
        {
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.CodingSchemeVersion, string.Empty);
            set => this.Sequence.Items[0].AddOrUpdate(DicomTag.CodingSchemeVersion, value);
        }

        public string CodeMeaning
        {
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.CodeMeaning, string.Empty);
            set => this.Sequence.Items[0].AddOrUpdate(DicomTag.CodeMeaning, value);
        }
    }
}
