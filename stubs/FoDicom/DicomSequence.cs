// Stand-in for fo-dicom's DicomSequence: the items of an SQ element.
using System.Collections.Generic;

namespace Dicom
{
    public class DicomSequence
    {
        internal DicomSequence()
        {
        }

        public IList<DicomDataset> Items { get; } = new List<DicomDataset>();
    }
}
