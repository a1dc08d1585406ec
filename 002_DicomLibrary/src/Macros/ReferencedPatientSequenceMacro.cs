namespace DicomLibrary.Macros
{
    using Dicom;
    using DicomLibrary.Iod;

    /// <summary>
    ///     ReferencedPatientSequence Macro.
    /// </summary>
    /// <remarks>PS3.3 C.4.1.1.4.1</remarks>
    public class ReferencedPatientSequenceMacro : SequenceIodBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="ReferencedPatientSequenceMacro" /> class.
        ///     The all instance parameters a initialized to their default values.
        /// </summary>
        public ReferencedPatientSequenceMacro()
            : base(DicomTag.ReferencedPatientSequence)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReferencedPatientSequenceMacro" /> class using the supplied populated
        ///     dataset.
        /// </summary>
        /// <param name="dataset">
        ///     Populated <see cref="DicomDataset" /> to be bound to the new object.
        /// </param>
        public ReferencedPatientSequenceMacro(DicomDataset dataset)
            : base(DicomTag.ReferencedPatientSequence, dataset)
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
