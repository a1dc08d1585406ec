/*
 * Maps the Procedure Code Sequence onto four string properties (code value, coding scheme
 * designator, coding scheme version and code meaning), each read from and written to the
 * sequence's first item only. An absent tag reads as an empty string, and assigning adds the tag
 * or replaces its current value.
 */
namespace DicomLibrary.Macros
{
    using Dicom;
    using DicomLibrary.Iod;

    /// <summary>
    ///     ProcedureCodeSequence Intermediate Macro.
    /// </summary>
    /// <remarks>PS3.3 C.4.16.3</remarks>
    public class ProcedureCodeSequenceMacro : SequenceIodBase
    {
        public ProcedureCodeSequenceMacro()
            : base(DicomTag.ProcedureCodeSequence)
        {
        }

        public ProcedureCodeSequenceMacro(DicomDataset dataset)
            : base(DicomTag.ProcedureCodeSequence, dataset)
        {
        }

        public string CodeValue
        {
            // Item 0 is indexed directly, so the sequence must already contain an item before any
            // property is read or set.
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.CodeValue, string.Empty);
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
