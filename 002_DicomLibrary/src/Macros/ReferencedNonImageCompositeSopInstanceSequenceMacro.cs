namespace DicomLibrary.Macros
{
    using Dicom;
    using DicomLibrary.Iod;

    /// <summary>
    ///     ReferencedNonImageCompositeSOPInstance Sequence Macro.
    /// </summary>
    /// <remarks>PS3.3 C.4.11.3.5.1</remarks>
    public class ReferencedNonImageCompositeSopInstanceSequenceMacro : SequenceIodBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ReferencedNonImageCompositeSopInstanceSequenceMacro" /> class.
        ///     The all instance parameters a initialized to their default values.
        /// </summary>
        public ReferencedNonImageCompositeSopInstanceSequenceMacro()
            : base(DicomTag.ReferencedNonImageCompositeSOPInstanceSequence)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReferencedNonImageCompositeSopInstanceSequenceMacro" /> class
        ///     using the supplied populated dataset.
        /// </summary>
        /// <param name="dataset">
        ///     Populated <see cref="DicomDataset" /> to be bound to the new object.
        /// </param>
        public ReferencedNonImageCompositeSopInstanceSequenceMacro(DicomDataset dataset)
            : base(DicomTag.ReferencedNonImageCompositeSOPInstanceSequence, dataset)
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
