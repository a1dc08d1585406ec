/*
 * Plain-string code string that converts implicitly to and from string. Converting a null
 * CodeString reference to string throws.
 */
using Dicom;

namespace Lanviza.Core
{
    public class CodeString : CodeString<string>
    {
        public CodeString(string value) : base(value)
        {
        }

        public override string ToDicomString()
        {
            return Value;
        }

        public static implicit operator CodeString(string content) => new CodeString(content);

        public static implicit operator string(CodeString codeString) => codeString.ToDicomString();
    }
}
