/*
 * Base for macros that wrap one DICOM sequence, either a new standalone sequence holding a single
 * empty item or the sequence already stored under the tag in a given dataset. The empty item lets
 * subclasses index Items[0] without first adding one.
 */
using Dicom;

namespace DicomLibrary.Iod
{
    public class SequenceIodBase
    {
        private readonly DicomTag _sequenceTag;
        private DicomSequence _dicomSequence;

        protected SequenceIodBase(DicomTag sequenceTag)
        {
            _sequenceTag = sequenceTag;
            _dicomSequence = new DicomSequence(_sequenceTag, new DicomDataset());
        }

        protected SequenceIodBase(DicomTag sequenceTag, DicomDataset dataset)
        {
            _sequenceTag = sequenceTag;
            _dicomSequence = dataset.GetSequence(_sequenceTag);
        }

        public DicomSequence Sequence { get => _dicomSequence; set => _dicomSequence = value; }
    }
}
