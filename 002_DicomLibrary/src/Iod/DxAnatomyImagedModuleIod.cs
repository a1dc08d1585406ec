/*
 * Wraps the dataset's ImageLaterality element as a string, reading an empty string when the tag is
 * absent and replacing the element on write.
 */
using Dicom;

namespace DicomLibrary.Iod
{
    public class DxAnatomyImagedModuleIod : IodBase
    {
        public string ImageLaterality
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.ImageLaterality, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.ImageLaterality, value);
        }

        public DxAnatomyImagedModuleIod()
        {
        }

        public DxAnatomyImagedModuleIod(DicomDataset dataset) : base(dataset)
        {
        }
    }
}
