/*
 * Collects encoded data elements in a memory stream through chainable calls; Text and Numbers
 * encode values and pass them to Bytes, which writes the element header. Save then writes a zeroed
 * 128-byte preamble, the "DICM" marker, a meta group that holds only the transfer syntax UID, and
 * the collected elements, to a new temporary file. The caller owns that file and must delete it.
 * Elements go out in call order, so callers add them by ascending tag.
 */
using System;
using System.IO;
using System.Text;

namespace Lanviza.Tests.DicomLibrary
{
    /// <summary>
    /// Writes small DICOM Part-10 files byte by byte in explicit VR little endian, for the tests.
    /// </summary>
    internal class Part10File
    {
        private readonly MemoryStream _elements = new MemoryStream();

        /// <summary>
        /// An odd-length value gets one pad byte to make its length even: a zero byte for UI, a
        /// space for every other VR. For example, "1.2.3" becomes "1.2.3\0".
        /// </summary>
        public Part10File Text(ushort group, ushort element, string vr, string value) =>
            Bytes(group, element, vr, Encoding.ASCII.GetBytes(value.Length % 2 == 0 ? value : value + (vr == "UI" ? "\0" : " ")));

        public Part10File Numbers(ushort group, ushort element, params ushort[] values)
        {
            // Buffer.BlockCopy copies the ushorts in the host's byte order, which matches the
            // little-endian encoding on little-endian machines.
            var bytes = new byte[values.Length * 2];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return Bytes(group, element, "US", bytes);
        }

        public Part10File Bytes(ushort group, ushort element, string vr, byte[] value, bool undefinedLength = false)
        {
            // BinaryWriter writes little endian. It is deliberately not disposed, since disposing
            // it would close the shared memory stream.
            var writer = new BinaryWriter(_elements);
            writer.Write(group);
            writer.Write(element);
            writer.Write(Encoding.ASCII.GetBytes(vr));
            // In explicit VR, these VRs take two reserved zero bytes and a 32-bit length; all
            // others take a 16-bit length. With undefinedLength, the 32-bit length is 0xFFFFFFFF,
            // but the value bytes are still written.
            if (vr == "OB" || vr == "OW" || vr == "SQ" || vr == "UT")
            {
                writer.Write((ushort)0);
                writer.Write(undefinedLength ? 0xFFFFFFFF : (uint)value.Length);
            }
            else
            {
                // The 16-bit length field cannot describe a value longer than 65535 bytes.
                writer.Write((ushort)value.Length);
            }
            writer.Write(value);
            return this;
        }

        /// <summary>
        /// A gray image of the given size and bits allocated, with its pixel data.
        /// </summary>
        public Part10File Image(string photometric, ushort bits, int width = 2, int height = 2) =>
            Text(0x0028, 0x0004, "CS", photometric)
                .Numbers(0x0028, 0x0010, (ushort)height)
                .Numbers(0x0028, 0x0011, (ushort)width)
                .Numbers(0x0028, 0x0100, bits)
                .Numbers(0x0028, 0x0101, bits)
                .Bytes(0x7FE0, 0x0010, bits == 8 ? "OB" : "OW", new byte[width * height * bits / 8]);

        /// <summary>
        /// The meta group is built as a second Part10File so it shares the same encoding. The
        /// default UID is explicit VR little endian.
        /// </summary>
        public string Save(string transferSyntax = "1.2.840.10008.1.2.1")
        {
            var path = Path.GetTempFileName();
            var meta = new Part10File().Text(0x0002, 0x0010, "UI", transferSyntax);
            using (var file = File.Create(path))
            {
                file.Write(new byte[128], 0, 128);
                file.Write(Encoding.ASCII.GetBytes("DICM"), 0, 4);
                meta._elements.WriteTo(file);
                _elements.WriteTo(file);
            }
            return path;
        }
    }
}
