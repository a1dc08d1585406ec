// Stand-in for fo-dicom's DicomPersonName: a PN value built from its five components, or split
// into them.
using System.Linq;
using System.Text;

namespace Dicom
{
    public class DicomPersonName
    {
        private readonly string _value;

        /// <summary>
        /// Joins the components with '^' and drops the trailing empty ones.
        /// </summary>
        public DicomPersonName(DicomTag tag, Encoding encoding, string last, string first, string middle, string prefix, string suffix)
            : this(tag, encoding, string.Join("^", last, first, middle, prefix, suffix).TrimEnd('^'))
        {
        }

        /// <summary>
        /// Splits the first component group on '^'; missing components are "".
        /// </summary>
        public DicomPersonName(DicomTag tag, Encoding encoding, string value)
        {
            Encoding = encoding;
            _value = value ?? string.Empty;
            var parts = _value.Split('=')[0].Split('^');
            string Part(int i) => i < parts.Length ? parts[i] : string.Empty;
            (Last, First, Middle, Prefix, Suffix) = (Part(0), Part(1), Part(2), Part(3), Part(4));
        }

        public Encoding Encoding { get; }

        public string Last { get; }

        public string First { get; }

        public string Middle { get; }

        public string Prefix { get; }

        public string Suffix { get; }

        /// <summary>
        /// The PN text; only string is served.
        /// </summary>
        public T Get<T>() => (T)(object)_value;
    }
}
