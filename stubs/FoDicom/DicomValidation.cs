// Stand-in for fo-dicom's value validation: the VR rules of the types in-build code validates.
using System;

namespace Dicom
{
    public static class DicomValidation
    {
        private const char Escape = '\x1B';

        /// <summary>
        /// When false, callers skip validation.
        /// </summary>
        public static bool AutoValidation { get; set; } = true;

        /// <summary>
        /// Application entity: at most 16 characters, not blank, no backslash or control character.
        /// </summary>
        public static void ValidateAE(string content)
        {
            CheckLength(content, "AE", 16);
            if (string.IsNullOrWhiteSpace(content))
                throw new DicomValidationException(content, "AE", "the value is blank");
            CheckCharacters(content, "AE", c => c != '\\' && !char.IsControl(c));
        }

        /// <summary>
        /// Code string: at most 16 of A–Z, 0–9, space and underscore.
        /// </summary>
        public static void ValidateCS(string content)
        {
            CheckLength(content, "CS", 16);
            CheckCharacters(content, "CS", c => (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == ' ' || c == '_');
        }

        public static void ValidateSH(string content) => ValidateString(content, "SH", 16);

        public static void ValidateLO(string content) => ValidateString(content, "LO", 64);

        public static void ValidateST(string content) => ValidateText(content, "ST", 1024);

        public static void ValidateLT(string content) => ValidateText(content, "LT", 10240);

        /// <summary>
        /// Person name: at most 3 component groups split by '=', each of at most 64 characters and
        /// at most 5 components split by '^'.
        /// </summary>
        public static void ValidatePN(string content)
        {
            var groups = (content ?? string.Empty).Split('=');
            if (groups.Length > 3)
                throw new DicomValidationException(content, "PN", "more than 3 component groups");
            foreach (var group in groups)
            {
                if (group.Length > 64)
                    throw new DicomValidationException(content, "PN", "a component group is longer than 64 characters");
                if (group.Split('^').Length > 5)
                    throw new DicomValidationException(content, "PN", "a component group has more than 5 components");
            }
        }

        // SH and LO: no backslash, no control character but ESC.
        private static void ValidateString(string content, string vr, int maximum)
        {
            CheckLength(content, vr, maximum);
            CheckCharacters(content, vr, c => c != '\\' && (!char.IsControl(c) || c == Escape));
        }

        // ST and LT: the only control characters are CR, LF, FF, TAB and ESC.
        private static void ValidateText(string content, string vr, int maximum)
        {
            CheckLength(content, vr, maximum);
            CheckCharacters(content, vr, c => !char.IsControl(c) || "\r\n\f\t".IndexOf(c) >= 0 || c == Escape);
        }

        private static void CheckLength(string content, string vr, int maximum)
        {
            if ((content?.Length ?? 0) > maximum)
                throw new DicomValidationException(content, vr, $"longer than {maximum} characters");
        }

        private static void CheckCharacters(string content, string vr, Func<char, bool> allowed)
        {
            foreach (var c in content ?? string.Empty)
                if (!allowed(c))
                    throw new DicomValidationException(content, vr, $"character U+{(int)c:X4} is not allowed");
        }
    }

    public class DicomValidationException : Exception
    {
        internal DicomValidationException(string content, string vr, string reason)
            : base($"Content \"{content}\" does not validate VR {vr}: {reason}.")
        {
        }
    }
}
