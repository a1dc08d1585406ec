namespace DicomLibrary.Macros
{
    using Dicom;
    using DicomLibrary.Iod;

    /// <summary>
    ///     ReferencedImageSequence Macro.
    /// </summary>
    /// <remarks>PS3.3 C.4.11.3.1.1</remarks>
    public class ReferencedImageSequenceMacro : SequenceIodBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ReferencedImageSequenceMacro" /> class.
        ///     The all instance parameters a initialized to their default values.
        /// </summary>
        public ReferencedImageSequenceMacro()
            : base(DicomTag.ReferencedImageSequence)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReferencedImageSequenceMacro" /> class using the supplied populated
        ///     dataset.
        /// </summary>
        /// <param name="dataset">
        ///     Populated <see cref="DicomDataset" /> to be bound to the new object.
        /// </param>
        public ReferencedImageSequenceMacro(DicomDataset dataset)
            : base(DicomTag.ReferencedImageSequence, dataset)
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
