// Part of the stand-in for fo-dicom: reads little endian data sets, explicit or implicit VR, with
// sequences and items of defined and undefined length.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Dicom
{
    internal sealed class DicomReader
    {
        private const uint UndefinedLength = 0xFFFFFFFF;
        private const ushort ItemGroup = 0xFFFE;
        private const ushort Item = 0xE000, ItemDelimitation = 0xE00D, SequenceDelimitation = 0xE0DD;

        // VRs whose explicit encoding has two reserved bytes and a 4-byte length.
        private static readonly string[] _longVRs = { "OB", "OD", "OF", "OL", "OV", "OW", "SQ", "SV", "UC", "UN", "UR", "UT", "UV" };
        private static readonly string[] _textVRs = { "AE", "AS", "CS", "DA", "DS", "DT", "IS", "LO", "LT", "PN", "SH", "ST", "TM", "UC", "UI", "UR", "UT" };
        // Text VRs that hold one value, backslashes included, and keep their leading spaces.
        private static readonly string[] _singleTextVRs = { "LT", "ST", "UR", "UT" };

        private static readonly Encoding _latin1 = Encoding.GetEncoding(28591);

        private readonly byte[] _data;
        private int _position;
        private Encoding _encoding = _latin1;

        public DicomReader(byte[] data, int position, bool explicitVR)
        {
            _data = data;
            _position = position;
            ExplicitVR = explicitVR;
        }

        public bool ExplicitVR { get; set; }

        /// <summary>
        /// Reads the elements of group 0002 that follow.
        /// </summary>
        public DicomDataset ReadMetaGroup()
        {
            var meta = new DicomDataset();
            while (_position + 4 <= _data.Length && UInt16(_position) == 0x0002)
                ReadElement(meta);
            return meta;
        }

        /// <summary>
        /// Reads elements up to end, or with end left out up to an item delimitation item.
        /// </summary>
        public DicomDataset ReadDataset(int end = -1)
        {
            var dataset = new DicomDataset();
            var limit = end < 0 ? _data.Length : end;
            while (_position < limit)
            {
                if (UInt16(_position) == ItemGroup)
                {
                    var element = UInt16(_position + 2);
                    _position += 8;
                    if (element == ItemDelimitation && end < 0)
                        return dataset;
                    throw new InvalidDataException($"Unexpected item tag (FFFE,{element:X4}) at byte {_position - 8}.");
                }
                ReadElement(dataset);
            }
            if (end < 0 && _position < _data.Length)
                throw new InvalidDataException("An item of undefined length has no item delimitation.");
            return dataset;
        }

        private void ReadElement(DicomDataset dataset)
        {
            var tag = new DicomTag(UInt16(_position), UInt16(_position + 2));
            _position += 4;
            string vr;
            uint length;
            if (ExplicitVR)
            {
                vr = Encoding.ASCII.GetString(Take(2));
                if (_longVRs.Contains(vr))
                {
                    _position += 2;
                    length = UInt32(_position);
                    _position += 4;
                }
                else
                {
                    length = UInt16(_position);
                    _position += 2;
                }
            }
            else
            {
                length = UInt32(_position);
                _position += 4;
                vr = DicomTag.ImplicitVR(tag);
                if (length == UndefinedLength && !tag.Equals(DicomTag.PixelData))
                    vr = "SQ";
            }

            // Encapsulated pixel data ends the read with NotSupportedException in this stub,
            // whereas fo-dicom reads it as fragments and can decode it with its codecs.
            if (length == UndefinedLength && tag.Equals(DicomTag.PixelData))
                throw new NotSupportedException("Encapsulated (compressed) pixel data is not supported: only uncompressed pixel data is read.");

            if (vr == "SQ" || (vr == "UN" && length == UndefinedLength))
            {
                // A UN element of undefined length holds a sequence in implicit VR little endian.
                var explicitVR = ExplicitVR;
                ExplicitVR &= vr == "SQ";
                dataset.Set(tag, ReadSequence(length));
                ExplicitVR = explicitVR;
                return;
            }
            if (length == UndefinedLength)
                throw new InvalidDataException($"{tag} ({vr}) has an undefined length.");

            var values = Decode(vr, Take(length));
            dataset.Set(tag, new DicomElement(vr, values));
            // Only "ISO_IR 192" switches to UTF-8 here, and any other Specific Character Set value
            // falls back to Latin-1, while fo-dicom maps many more defined terms to their own
            // encodings.
            if (tag.Equals(DicomTag.SpecificCharacterSet))
                _encoding = values.Cast<string>().Any(v => v == "ISO_IR 192") ? Encoding.UTF8 : _latin1;
        }

        private DicomSequence ReadSequence(uint length)
        {
            var sequence = new DicomSequence();
            var end = length == UndefinedLength ? _data.Length : checked(_position + (int)length);
            while (_position < end)
            {
                var group = UInt16(_position);
                var element = UInt16(_position + 2);
                var itemLength = UInt32(_position + 4);
                _position += 8;
                if (group == ItemGroup && element == SequenceDelimitation && length == UndefinedLength)
                    return sequence;
                if (group != ItemGroup || element != Item)
                    throw new InvalidDataException($"Expected an item in a sequence at byte {_position - 8}.");
                // An item takes the character set of its parent unless it names its own.
                var encoding = _encoding;
                sequence.Items.Add(ReadDataset(itemLength == UndefinedLength ? -1 : checked(_position + (int)itemLength)));
                _encoding = encoding;
            }
            if (length == UndefinedLength)
                throw new InvalidDataException("A sequence of undefined length has no sequence delimitation.");
            return sequence;
        }

        private object[] Decode(string vr, byte[] bytes)
        {
            if (bytes.Length == 0)
                return new object[0];
            if (_textVRs.Contains(vr))
            {
                var text = _encoding.GetString(bytes);
                return _singleTextVRs.Contains(vr)
                    ? new object[] { text.TrimEnd(' ', '\0') }
                    : text.Split('\\').Select(v => (object)v.Trim(' ', '\0')).ToArray();
            }
            switch (vr)
            {
                case "US": return Numbers(bytes, 2, i => BitConverter.ToUInt16(bytes, i));
                case "SS": return Numbers(bytes, 2, i => BitConverter.ToInt16(bytes, i));
                case "UL": return Numbers(bytes, 4, i => BitConverter.ToUInt32(bytes, i));
                case "SL": return Numbers(bytes, 4, i => BitConverter.ToInt32(bytes, i));
                case "FL": return Numbers(bytes, 4, i => BitConverter.ToSingle(bytes, i));
                case "FD": return Numbers(bytes, 8, i => BitConverter.ToDouble(bytes, i));
                default: return new object[] { bytes };
            }
        }

        private static object[] Numbers(byte[] bytes, int size, Func<int, object> read) =>
            Enumerable.Range(0, bytes.Length / size).Select(i => read(i * size)).ToArray();

        private byte[] Take(long count)
        {
            if (count > _data.Length - _position)
                throw new InvalidDataException($"The file ends inside an element at byte {_position}.");
            var bytes = new byte[count];
            Buffer.BlockCopy(_data, _position, bytes, 0, bytes.Length);
            _position += bytes.Length;
            return bytes;
        }

        private ushort UInt16(int position) => BitConverter.ToUInt16(Bounded(position, 2), position);

        private uint UInt32(int position) => BitConverter.ToUInt32(Bounded(position, 4), position);

        private byte[] Bounded(int position, int size) =>
            position + size <= _data.Length ? _data : throw new InvalidDataException($"The file ends at byte {_data.Length}, inside a header.");
    }
}
