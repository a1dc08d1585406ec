// Stand-in for fo-dicom's DicomFile: opens a DICOM Part-10 file stored in an uncompressed little
// endian transfer syntax.
using System;
using System.IO;

namespace Dicom
{
    public class DicomFile
    {
        internal const string ImplicitVRLittleEndian = "1.2.840.10008.1.2";
        internal const string ExplicitVRLittleEndian = "1.2.840.10008.1.2.1";

        private DicomFile(DicomDataset dataset)
        {
            Dataset = dataset;
        }

        public DicomDataset Dataset { get; }

        /// <summary>
        /// Reads the preamble, "DICM", the file meta group (explicit VR little endian), then the
        /// data set. Other transfer syntaxes, compressed ones included, throw NotSupportedException.
        /// </summary>
        public static DicomFile Open(string fileName)
        {
            var data = File.ReadAllBytes(fileName);
            if (data.Length < 132 || data[128] != 'D' || data[129] != 'I' || data[130] != 'C' || data[131] != 'M')
                throw new InvalidDataException($"{fileName} is not a DICOM Part-10 file: \"DICM\" is missing after the preamble.");

            var reader = new DicomReader(data, 132, explicitVR: true);
            var meta = reader.ReadMetaGroup();
            var syntax = meta.GetSingleValueOrDefault(DicomTag.TransferSyntaxUID, string.Empty).TrimEnd('\0');
            if (syntax != ImplicitVRLittleEndian && syntax != ExplicitVRLittleEndian)
                throw new NotSupportedException(
                    $"Transfer syntax \"{syntax}\" of {fileName} is not supported: only uncompressed implicit and explicit VR little endian " +
                    $"({ImplicitVRLittleEndian}, {ExplicitVRLittleEndian}) are read; compressed (encapsulated) data is refused.");

            reader.ExplicitVR = syntax == ExplicitVRLittleEndian;
            return new DicomFile(reader.ReadDataset());
        }
    }
}
