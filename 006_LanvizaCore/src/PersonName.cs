/*
 * Wraps a Name as a DICOM person name. fo-dicom's DicomPersonName joins the components on output
 * and splits DICOM text when parsing.
 */
using Dicom;
using System.Text;
using Lanviza.Common.Extensions;

namespace Lanviza.Core
{
    public class PersonName : DicomCompatible<Name>
    {
        public PersonName(Encoding encoding, string last, string first, string middle, string prefix = null, string suffix = null) : this(encoding, new Name(last, first, middle, prefix, suffix))
        {
        }

        public PersonName(Encoding encoding, Name value) : base(encoding, value)
        {
        }

        /// <summary>
        /// This overload splits on whitespace through Name, in last-first-middle order. Use Parse
        /// for caret-separated DICOM text such as "Doe^John".
        /// </summary>
        public PersonName(Encoding encoding, string value) : base(encoding, new Name(value))
        {
        }

        public override string ToDicomString() => new DicomPersonName(DicomTag.PatientName, Encoding, Value.Last, Value.First, Value.Middle, Value.Prefix, Value.Suffix).Get<string>();

        protected override void Validate(string dicomRepresentation) => DicomValidation.ValidatePN(dicomRepresentation);

        /// <summary>
        /// Parse without an encoding assumes UTF-8.
        /// </summary>
        public static PersonName Parse(string name) => Parse(name, Encoding.UTF8);

        public static PersonName Parse(string name, Encoding encoding) => new DicomPersonName(DicomTag.PatientName, encoding, name)
            .Map(n => new PersonName(n.Encoding, n.Last, n.First, n.Middle, n.Prefix, n.Suffix));
    }
}
