/*
 * Static helpers that build UIDs and shot descriptions and cut text to DICOM length and character
 * limits before it goes into the value types.
 */
using Dicom;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Lanviza.Core
{
    public static class DicomHelper
    {
        /// <summary>
        /// Components are decimal digits with no leading zero, at least two of them, separated by
        /// dots. A lone "0" component matches.
        /// </summary>
        private static readonly Regex UIDRegex = new Regex("^((0|[1-9][0-9]*))(\\.(0|[1-9][0-9]*))+$", RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Blank input fails before the regex runs; "1.2.3" passes while "1.02" and "1" fail.
        /// </summary>
        public static bool IsUidValid(string uid) => !string.IsNullOrWhiteSpace(uid) && UIDRegex.IsMatch(uid);

        public static string GetUid() => DicomUIDGenerator.GenerateDerivedFromUUID().UID;

        /// <summary>
        /// The size is used only when part and view are both present. For example, "Chest", "VD"
        /// and a size give "Chest-VD-" plus the size's text, and with neither part nor view the
        /// result is "Image".
        /// </summary>
        public static string GetShotDescription(string part, string view, PatientSize? size)
        {
            if (!string.IsNullOrWhiteSpace(part) && !string.IsNullOrWhiteSpace(view) && size.HasValue)
                return string.Format("{0}-{1}-{2}", part, view, size);
            if (!string.IsNullOrWhiteSpace(part) && !string.IsNullOrWhiteSpace(view))
                return string.Format("{0}-{1}", part, view);
            if (!string.IsNullOrWhiteSpace(part))
                return part;
            return string.IsNullOrWhiteSpace(view) ? "Image" : view;
        }

        public static void CopyDicomViewer(string folderPath, string exePath)
        {
            var source = Directory.GetFiles(exePath, "Viewer.exe").SingleOrDefault();
            var target = Path.Combine(folderPath, "Viewer.exe");
            // An existing Viewer.exe in the folder is never replaced.
            if (source != null && !File.Exists(target))
                File.Copy(source, target, true);
        }

        /// <summary>
        /// Truncation to 16 runs before disallowed characters are removed, so "ab-cd" becomes
        /// "ABCD" and results can be shorter than 16.
        /// </summary>
        public static CodeString FormatCodeString(string value) => FormatDicomString(value, 16, "[^A-Za-z0-9_ ]")?.ToUpper();

        public static string FormatShortString(string value) => FormatDicomString(value, 16);

        public static string FormatLongString(string value) => FormatDicomString(value, 64, "\\\\|\n|\r");

        private static string RemoveStringChars(this string s, string chars) => Regex.Replace(s, chars, string.Empty);

        public static string FormatUid(string uid)
        {
            if (string.IsNullOrWhiteSpace(uid))
                return uid;

            var parts = uid.Split('.');
            // For "1.02.abc.3x", non-digits are stripped, empty parts dropped and leading zeros
            // trimmed, giving "1.2.3". A part of "00" becomes "0".
            var reduced = string.Join(".", parts.Select(p => Regex.Replace(p, "[^0-9]", string.Empty)).Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.TrimStart('0')).Select(p => string.IsNullOrWhiteSpace(p) ? "0" : p));
            return reduced.Substring(0, Math.Min(64, reduced.Length));
        }

        private static string FormatDicomString(string value, int length, string chars = @"\\")
        {
            if (value == null)
                return null;
            // Backslashes, the DICOM value separator, are removed before truncating, so they never
            // count toward the length.
            var cleaned = value.Replace(@"\", string.Empty);
            return cleaned.Substring(0, Math.Min(length, cleaned.Length)).RemoveStringChars(chars);
        }

        public static string FormatDecimalString(decimal value) => FormatDicomString(value.ToString(CultureInfo.InvariantCulture), 16);
    }
}
