/*
 * Wraps the image acquisition results of a performed procedure step as two plain strings and two
 * sequence macros over the dataset from IodBase. Each sequence getter builds a new macro over the
 * dataset on every read. Each setter puts the macro's sequence into the dataset, replacing any
 * sequence with that tag.
 */
using Dicom;
using DicomLibrary.Macros;

namespace DicomLibrary.Iod
{
    public class ImageAcquisitionResultsModuleIod : IodBase
    {
        public ImageAcquisitionResultsModuleIod()
        {
        }

        public ImageAcquisitionResultsModuleIod(DicomDataset dataset) : base(dataset)
        {
        }
        public string Modality
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.Modality, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.Modality, value);
        }

        public string StudyID
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.StudyID, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.StudyID, value);
        }

        public PerformedSeriesSequenceMacro PerformedSeriesSequence
        {
            get => new PerformedSeriesSequenceMacro(Dataset);
            set => Dataset.AddOrUpdate(value.Sequence);
        }


        public PerformedProtocolCodeSequenceMacro PerformedProtocolCodeSequence
        {
            get => new PerformedProtocolCodeSequenceMacro(Dataset);
            set => Dataset.AddOrUpdate(value.Sequence);
        }

    }
}
