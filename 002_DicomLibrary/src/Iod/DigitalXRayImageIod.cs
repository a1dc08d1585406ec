/*
 * Groups the modules of a digital X-ray image object over one DicomDataset. Each module wrapper is
 * built on the same dataset instance, so a value written through any module changes Dataset itself
 * and is seen by every other module. Some tags are exposed by more than one module, such as
 * Modality in GeneralSeries and DxSeries, and writes through either land on the same element.
 */
using Dicom;

namespace DicomLibrary.Iod
{
    public class DigitalXRayImageIod
    {
        /// <summary>
        /// Chains to the dataset constructor with a new empty dataset, so every module begins with
        /// no elements.
        /// </summary>
        public DigitalXRayImageIod() : this( new DicomDataset())
        {
        }
        public DigitalXRayImageIod(DicomDataset dataset)
        {
            Dataset = dataset;
            Patient = new PatientModuleIod(dataset);
            GeneralStudy = new GeneralStudyModuleIod(dataset);
            GeneralSeries = new GeneralSeriesModuleIod(dataset);
            DxSeries = new DxSeriesModuleIod(dataset);
            GeneralEquipment = new GeneralEquipmentModuleIod(dataset);
            GeneralImage = new GeneralImageModuleIod(dataset);
            ImagePixel = new ImagePixelModuleIod(dataset);
            DxAnatomyImaged = new DxAnatomyImagedModuleIod(dataset);
            DxImage = new DxImageModuleIod(dataset);
            DxDetector = new DxDetectorModuleIod(dataset);
            VoiLut = new VoiLutModuleIod(dataset);
            SopCommon = new SopCommonModuleIod(dataset);
        }

        public DicomDataset Dataset { get; }
        public PatientModuleIod Patient { get; }
        public GeneralStudyModuleIod GeneralStudy { get; }

        public GeneralSeriesModuleIod GeneralSeries { get; }

        public DxSeriesModuleIod DxSeries { get; }

        public GeneralEquipmentModuleIod GeneralEquipment { get; }

        public GeneralImageModuleIod GeneralImage { get; }

        public ImagePixelModuleIod ImagePixel { get; }

        public DxAnatomyImagedModuleIod DxAnatomyImaged { get; }

        public DxImageModuleIod DxImage { get; }

        public DxDetectorModuleIod DxDetector { get; }


        public VoiLutModuleIod VoiLut { get; }

        public SopCommonModuleIod SopCommon { get; }
    }

}
