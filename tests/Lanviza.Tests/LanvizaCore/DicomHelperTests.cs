/*
 * Exercises DicomHelper: UID validation and generation, the fallbacks used to build a shot
 * description, how code, short, long, UID and decimal strings are filtered and cut, and how the
 * viewer executable is copied into a study folder.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using Lanviza.Core;
using Xunit;

namespace Lanviza.Tests.LanvizaCore
{
    public class DicomHelperTests
    {
        /// <summary>
        /// A component may be a single 0 but may not otherwise start with 0. A UID needs at least
        /// two components and no empty one, and a blank string is invalid.
        /// </summary>
        [Theory]
        [InlineData("1.2.840.10008.1.2", true)]
        [InlineData("1.02.3", false)]
        [InlineData("1.0.3", true)]
        [InlineData("1", false)]
        [InlineData("1..2", false)]
        [InlineData(" ", false)]
        public void UidValidation(string uid, bool valid)
        {
            Assert.Equal(valid, DicomHelper.IsUidValid(uid));
        }

        [Fact]
        public void NewUidsAreValidAndUnique()
        {
            var uid = DicomHelper.GetUid();
            // Generated UIDs use the 2.25 root and must fit in 64 characters, and two calls in a
            // row must give different values.
            Assert.StartsWith("2.25.", uid);
            Assert.True(DicomHelper.IsUidValid(uid));
            Assert.True(uid.Length <= 64);
            Assert.NotEqual(uid, DicomHelper.GetUid());
        }

        /// <summary>
        /// Null or blank parts are dropped and the rest are joined with dashes. The size shows up
        /// only when both part and view are present, and with nothing left the result is Image.
        /// </summary>
        [Theory]
        [InlineData("CHEST", "VD", PatientSize.Adult, "CHEST-VD-Adult")]
        [InlineData("CHEST", "VD", null, "CHEST-VD")]
        [InlineData("CHEST", " ", PatientSize.Adult, "CHEST")]
        [InlineData(null, "VD", PatientSize.Adult, "VD")]
        [InlineData("", null, null, "Image")]
        public void ShotDescriptionFallsBack(string part, string view, PatientSize? size, string expected)
        {
            Assert.Equal(expected, DicomHelper.GetShotDescription(part, view, size));
        }

        [Fact]
        public void FormattedStringsFollowTheDicomRules()
        {
            // Letters are upper-cased, the space is kept, and the dash and exclamation mark are
            // removed.
            Assert.Equal("CHEST XRAY", (string)DicomHelper.FormatCodeString("Chest x-ray!"));
            // Cut to 16 before the dash is removed.
            Assert.Equal("ABCDEFGHIJKLMNO", (string)DicomHelper.FormatCodeString("abcdefghijklmno-xyz"));
            // The backslash is removed before the cut, so 18 characters remain and the result is
            // the first 16: ab0123456789abcd.
            Assert.Equal("ab0123456789abcd", DicomHelper.FormatShortString("a\\b0123456789abcdef"));
            // CR and LF are removed without a space in their place.
            Assert.Equal("line1line2", DicomHelper.FormatLongString("line1\r\nline2"));
            Assert.Equal(64, DicomHelper.FormatLongString(new string('x', 70)).Length);
            // Non-numeric components are dropped and leading zeros stripped, so 02 becomes 2 and
            // 000 becomes 0.
            Assert.Equal("1.2.0", DicomHelper.FormatUid("1.02.a.000"));
            Assert.Equal(64, DicomHelper.FormatUid("1." + new string('2', 70)).Length);
        }

        [Fact]
        public void DecimalStringsIgnoreTheCulture()
        {
            // The thread culture is saved and restored in finally, so the German culture, which
            // writes a comma as decimal separator, does not leak into other tests.
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("0.125", DicomHelper.FormatDecimalString(0.125m));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ViewerIsCopiedOnceAndNeverOverwritten()
        {
            // A random folder under the temp path holds both the executable folder and the study
            // folder, and the whole tree is deleted afterwards.
            var root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var exe = Directory.CreateDirectory(Path.Combine(root, "exe")).FullName;
            var folder = Directory.CreateDirectory(Path.Combine(root, "study")).FullName;
            try
            {
                File.WriteAllText(Path.Combine(exe, "Viewer.exe"), "new");
                DicomHelper.CopyDicomViewer(folder, exe);
                Assert.Equal("new", File.ReadAllText(Path.Combine(folder, "Viewer.exe")));

                // Once a viewer exists in the study folder, a second copy must leave it as it is,
                // even though the source file differs.
                File.WriteAllText(Path.Combine(folder, "Viewer.exe"), "old");
                DicomHelper.CopyDicomViewer(folder, exe);
                Assert.Equal("old", File.ReadAllText(Path.Combine(folder, "Viewer.exe")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
