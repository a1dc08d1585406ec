/*
 * Exposes the ImagerPixelSpacing element as one string; TryGetString reads the whole element as
 * text and an absent tag yields an empty string.
 */
using Dicom;

namespace DicomLibrary.Iod
{
    public class DxDetectorModuleIod : IodBase
    {
        public string ImagerPixelSpacing
        {
            get => Dataset.TryGetString(DicomTag.ImagerPixelSpacing, out var imagerPixelSpacing) ? imagerPixelSpacing : string.Empty;
            set => Dataset.AddOrUpdate(DicomTag.ImagerPixelSpacing, value);
        }

        public DxDetectorModuleIod()
        {
        }

        public DxDetectorModuleIod(DicomDataset dataset) : base(dataset)
        {
        }
    }
}
