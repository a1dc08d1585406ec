namespace DicomLibrary.Macros
{
    using Dicom;
    using DicomLibrary.Iod;

    /// <summary>
    ///     <item>
    ///         <u>RetrieveAETitle</u>: Retrieve application entity title.
    ///     </item>
    ///     <item>
    ///         <u>SeriesDescription</u>: Series description.
    ///     </item>
    ///     <item>
    ///         <u>PerformingPhysicianName</u>: Performing Physician name.
    ///     </item>
    ///     <item>
    ///         <u>OperatorsName</u>: Operator name.
    ///     </item>
    ///     <item>
    ///         <u>ProtocolName</u>: Protocol name.
    ///     </item>
    ///     <item>
    ///         <u>SeriesInstanceUID</u>: Series UID.
    ///     </item>
    ///     <item>
    ///         <u>ReferencedImageSequence</u>: Reference images.
    ///     </item>
    ///     <item>
    ///         <u>ReferencedNonImageCompositeSopInstanceSequence</u>: Reference of composite SOP instances.
    ///     </item>
    /// </summary>
    public class PerformedSeriesSequenceMacro : SequenceIodBase
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="PerformedSeriesSequenceMacro" /> class.
        ///     The all instance parameters a initialized to their default values.
        /// </summary>
        public PerformedSeriesSequenceMacro()
            : base(DicomTag.PerformedSeriesSequence)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="PerformedSeriesSequenceMacro" /> class using the supplied populated
        ///     dataset.
        /// </summary>
        /// <param name="dataset">
        ///     Populated <see cref="DicomDataset" /> to be bound to the new object.
        /// </param>
        public PerformedSeriesSequenceMacro(DicomDataset dataset)
            : base(DicomTag.PerformedSeriesSequence, dataset)
        {
        }

        public string RetrieveAETitle
        {
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.RetrieveAETitle, string.Empty);
            set => this.Sequence.Items[0].AddOrUpdate(DicomTag.RetrieveAETitle, value);
        }

        public string SeriesDescription
        {
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.SeriesDescription, string.Empty);
            set => this.Sequence.Items[0].AddOrUpdate(DicomTag.SeriesDescription, value);
        }

        public string PerformingPhysicianName
        {
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.PerformingPhysicianName, string.Empty);
            set => this.Sequence.Items[0].AddOrUpdate(DicomTag.PerformingPhysicianName, value);
        }

        public string OperatorsName
        {
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.OperatorsName, string.Empty);
            set => this.Sequence.Items[0].AddOrUpdate(DicomTag.OperatorsName, value);
        }

        public string ProtocolName
        {
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.ProtocolName, string.Empty);
            set => this.Sequence.Items[0].AddOrUpdate(DicomTag.ProtocolName, value);
        }

        public string SeriesInstanceUID
        {
            get => this.Sequence.Items[0].GetSingleValueOrDefault(DicomTag.SeriesInstanceUID, string.Empty);
            set => this.Sequence.Items[0].AddOrUpdate(DicomTag.SeriesInstanceUID, value);
        }

        public ReferencedImageSequenceMacro ReferencedImageSequence
        {
            get => new ReferencedImageSequenceMacro(this.Sequence.Items[0]);
            set => this.Sequence.Items[0].AddOrUpdate(value.Sequence);
        }

        public ReferencedNonImageCompositeSopInstanceSequenceMacro
            ReferencedNonImageCompositeSopInstanceSequence
        {
            get => new ReferencedNonImageCompositeSopInstanceSequenceMacro(this.Sequence.Items[0]);
            set => this.Sequence.Items[0].AddOrUpdate(value.Sequence);
        }
    }
}
