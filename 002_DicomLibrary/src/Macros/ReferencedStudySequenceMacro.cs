namespace DicomLibrary.Macros
{
    using Dicom;
    using DicomLibrary.Iod;

    /// <summary>
    ///     ReferencedStudySequence Macro.
    /// </summary>
    /// <remarks>PS3.3 C.4.1.1.4.3</remarks>
    public class ReferencedStudySequenceMacro : SequenceIodBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ReferencedStudySequenceMacro" /> class.
        ///     The all instance parameters a initialized to their default values.
        /// </summary>
        public ReferencedStudySequenceMacro()
            : base(DicomTag.ReferencedStudySequence)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReferencedStudySequenceMacro" /> class using the supplied populated
        ///     dataset.
        /// </summary>
        /// <param name="dataset">
        ///     Populated <see cref="DicomDataset" /> to be bound to the new object.
        /// </param>
        public ReferencedStudySequenceMacro(DicomDataset dataset)
            : base(DicomTag.ReferencedStudySequence, dataset)
        {
        }

        public string ReferencedSOPClassUID
        {
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.ReferencedSOPClassUID, string.Empty);
            set => this.Sequence.Items[0].AddOrUpdate(DicomTag.ReferencedSOPClassUID, value);
        }

        public string ReferencedSOPInstanceUID
        {
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.ReferencedSOPInstanceUID, string.Empty);
            set => this.Sequence.Items[0].AddOrUpdate(DicomTag.ReferencedSOPInstanceUID, value);
        }
    }
}
