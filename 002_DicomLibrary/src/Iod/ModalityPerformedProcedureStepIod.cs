/*
 * Assembles a modality performed procedure step object from four module wrappers that share one
 * DicomDataset. The constructor hands the same dataset to each module, so values set through
 * SopCommon and the relationship, information and acquisition-results modules all end up in
 * Dataset. The modules are created once and exposed read-only, so a caller cannot swap one for a
 * wrapper on another dataset.
 */
using Dicom;

namespace DicomLibrary.Iod
{
    public class ModalityPerformedProcedureStepIod
    {
        private DicomDataset _dataset;
        private SopCommonModuleIod _sopCommonModuleIod;
        private PerformedProcedureStepRelationshipModuleIod _performedProcedureStepRelationshipModuleIod;
        private PerformedProcedureStepInformationModuleIod _performedProcedureStepInformationModuleIod;
        private ImageAcquisitionResultsModuleIod _imageAcquisitionResultsModuleIod;

        /// <summary>
        /// Chains to the dataset constructor with a new empty dataset.
        /// </summary>
        public ModalityPerformedProcedureStepIod() : this(new DicomDataset())
        {
        }

        public ModalityPerformedProcedureStepIod(DicomDataset dataset)
        {
            _dataset = dataset;
            _sopCommonModuleIod = new SopCommonModuleIod(dataset);
            _performedProcedureStepRelationshipModuleIod = new PerformedProcedureStepRelationshipModuleIod(dataset);
            _performedProcedureStepInformationModuleIod = new PerformedProcedureStepInformationModuleIod(dataset);
            _imageAcquisitionResultsModuleIod = new ImageAcquisitionResultsModuleIod(dataset);
        }

        public DicomDataset Dataset => _dataset;
        public SopCommonModuleIod SopCommon => _sopCommonModuleIod;
        public PerformedProcedureStepRelationshipModuleIod PerformedProcedureStepRelationship => _performedProcedureStepRelationshipModuleIod;
        public PerformedProcedureStepInformationModuleIod PerformedProcedureStepInformation => _performedProcedureStepInformationModuleIod;
        public ImageAcquisitionResultsModuleIod ImageAcquisitionResults => _imageAcquisitionResultsModuleIod;
    }
}
