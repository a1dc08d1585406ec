/*
 * Exposes the Modality element for the X-ray series module, returning an empty string when it is
 * absent; other modules on the same dataset use the same element.
 */
using Dicom;

namespace DicomLibrary.Iod
{
    public class DxSeriesModuleIod : IodBase
    {
        public string Modality
        {
            get => Dataset.GetSingleValueOrDefault(DicomTag.Modality, string.Empty);
            set => Dataset.AddOrUpdate(DicomTag.Modality, value);
        }


        public DxSeriesModuleIod()
        {
        }

        public DxSeriesModuleIod(DicomDataset dataset) : base(dataset)
        {
        }
    }
}
