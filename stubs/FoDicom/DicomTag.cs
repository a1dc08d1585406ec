// Stand-in for fo-dicom's DicomTag: the tags in-build code reads, and the VR table used to read
// implicit VR data sets.
using System;
using System.Collections.Generic;

namespace Dicom
{
    /// <summary>
    /// Only the tags declared below are known to this stub: in implicit VR data an unlisted tag
    /// gets UN (or UL for element 0) and stays raw bytes, whereas fo-dicom looks its VR up in a
    /// full data dictionary.
    /// </summary>
    public sealed class DicomTag : IEquatable<DicomTag>
    {
        // Declared first: the static fields below register themselves in it as they are built.
        private static readonly Dictionary<DicomTag, string> _vrs = new Dictionary<DicomTag, string>();

        public static readonly DicomTag ImageComments = Known(0x0020, 0x4000, "LT");
        public static readonly DicomTag BodyPartExamined = Known(0x0018, 0x0015, "CS");
        public static readonly DicomTag InstanceCreationDate = Known(0x0008, 0x0012, "DA");
        public static readonly DicomTag InstanceCreationTime = Known(0x0008, 0x0013, "TM");
        public static readonly DicomTag AcquisitionDate = Known(0x0008, 0x0022, "DA");
        public static readonly DicomTag AcquisitionTime = Known(0x0008, 0x0032, "TM");
        public static readonly DicomTag ViewName = Known(0x0008, 0x2127, "SH");
        public static readonly DicomTag StudyInstanceUID = Known(0x0020, 0x000D, "UI");
        public static readonly DicomTag AccessionNumber = Known(0x0008, 0x0050, "SH");
        public static readonly DicomTag SeriesInstanceUID = Known(0x0020, 0x000E, "UI");
        public static readonly DicomTag Modality = Known(0x0008, 0x0060, "CS");
        public static readonly DicomTag SeriesDescription = Known(0x0008, 0x103E, "LO");
        public static readonly DicomTag SeriesDate = Known(0x0008, 0x0021, "DA");
        public static readonly DicomTag SeriesTime = Known(0x0008, 0x0031, "TM");
        public static readonly DicomTag SeriesNumber = Known(0x0020, 0x0011, "IS");
        public static readonly DicomTag SOPInstanceUID = Known(0x0008, 0x0018, "UI");
        public static readonly DicomTag ReferringPhysicianName = Known(0x0008, 0x0090, "PN");
        public static readonly DicomTag ImagerPixelSpacing = Known(0x0018, 0x1164, "DS");
        public static readonly DicomTag PixelSpacing = Known(0x0028, 0x0030, "DS");
        public static readonly DicomTag PatientID = Known(0x0010, 0x0020, "LO");
        public static readonly DicomTag PatientName = Known(0x0010, 0x0010, "PN");
        public static readonly DicomTag VOILUTSequence = Known(0x0028, 0x3010, "SQ");
        public static readonly DicomTag Rows = Known(0x0028, 0x0010, "US");
        public static readonly DicomTag WindowCenter = Known(0x0028, 0x1050, "DS");
        public static readonly DicomTag WindowWidth = Known(0x0028, 0x1051, "DS");
        public static readonly DicomTag PhotometricInterpretation = Known(0x0028, 0x0004, "CS");

        // Read by the stand-in itself.
        internal static readonly DicomTag TransferSyntaxUID = Known(0x0002, 0x0010, "UI");
        internal static readonly DicomTag SpecificCharacterSet = Known(0x0008, 0x0005, "CS");
        internal static readonly DicomTag SamplesPerPixel = Known(0x0028, 0x0002, "US");
        internal static readonly DicomTag PlanarConfiguration = Known(0x0028, 0x0006, "US");
        internal static readonly DicomTag NumberOfFrames = Known(0x0028, 0x0008, "IS");
        internal static readonly DicomTag Columns = Known(0x0028, 0x0011, "US");
        internal static readonly DicomTag BitsAllocated = Known(0x0028, 0x0100, "US");
        internal static readonly DicomTag BitsStored = Known(0x0028, 0x0101, "US");
        internal static readonly DicomTag HighBit = Known(0x0028, 0x0102, "US");
        internal static readonly DicomTag PixelRepresentation = Known(0x0028, 0x0103, "US");
        internal static readonly DicomTag RescaleIntercept = Known(0x0028, 0x1052, "DS");
        internal static readonly DicomTag RescaleSlope = Known(0x0028, 0x1053, "DS");
        internal static readonly DicomTag LossyImageCompression = Known(0x0028, 0x2110, "CS");
        internal static readonly DicomTag PixelData = Known(0x7FE0, 0x0010, "OW");

        /// <summary>
        /// This constructor is internal in this stub, unlike fo-dicom, where calling code can build
        /// a tag from a group and element.
        /// </summary>
        internal DicomTag(ushort group, ushort element)
        {
            Group = group;
            Element = element;
        }

        public ushort Group { get; }

        public ushort Element { get; }

        private static DicomTag Known(ushort group, ushort element, string vr)
        {
            var tag = new DicomTag(group, element);
            _vrs.Add(tag, vr);
            return tag;
        }

        /// <summary>
        /// The VR of a tag in an implicit VR data set: from the table, UL for group lengths, else
        /// UN (kept as raw bytes).
        /// </summary>
        internal static string ImplicitVR(DicomTag tag) =>
            _vrs.TryGetValue(tag, out var vr) ? vr : tag.Element == 0 ? "UL" : "UN";

        public bool Equals(DicomTag other) => other != null && other.Group == Group && other.Element == Element;

        public override bool Equals(object obj) => Equals(obj as DicomTag);

        public override int GetHashCode() => (Group << 16) | Element;

        public override string ToString() => $"({Group:X4},{Element:X4})";
    }
}
