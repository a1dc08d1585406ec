/*
 * Builds small DICOM files on disk with Part10File, opens them through DicomImageHost, and checks
 * the typed values it reads back, its fallbacks and defaults, and its refusal of compressed pixel
 * data. It also checks how Utils.EnsureDicomConventions cleans a dataset. Each test saves a
 * temporary file and deletes it in a finally block, so a failed assertion still leaves no file
 * behind.
 */
using System;
using System.IO;
using Dicom;
using DicomLibrary;
using LibraryUtils = DicomLibrary.Utils;
using Lanviza.Core;
using Xunit;

namespace Lanviza.Tests.DicomLibrary
{
    public class DicomImageHostTests
    {
        [Fact]
        public void OpensAFileAndReadsItsFacts()
        {
            // Elements are written in ascending tag order, as a Part-10 dataset requires.
            // Part10File.Text pads odd-length values: "0930" stays as it is, "1.2.3" (UI) gains a
            // zero byte, and "ACC-1" (SH) gains a space.
            var path = new Part10File()
                .Text(0x0008, 0x0012, "DA", "20240131")
                .Text(0x0008, 0x0013, "TM", "101502")
                .Text(0x0008, 0x0018, "UI", "1.2.3.4")
                .Text(0x0008, 0x0021, "DA", "20240130")
                .Text(0x0008, 0x0031, "TM", "0930")
                .Text(0x0008, 0x0050, "SH", "ACC-1")
                .Text(0x0008, 0x0090, "PN", "Vet^Anna")
                .Text(0x0008, 0x2127, "SH", "VD")
                .Text(0x0010, 0x0010, "PN", "Rex^Max")
                .Text(0x0010, 0x0020, "LO", "P-7")
                .Text(0x0018, 0x0015, "CS", "CHEST")
                .Text(0x0018, 0x1164, "DS", "0.1\\0.2")
                .Text(0x0020, 0x000D, "UI", "1.2.3")
                .Text(0x0020, 0x000E, "UI", "1.2.3.1")
                .Text(0x0028, 0x0030, "DS", "0.5\\0.5")
                .Save();
            try
            {
                var image = new DicomImageHost(path);

                // Tuples let one assertion compare several properties at once, so a failure shows
                // all of them side by side.
                Assert.Equal(("1.2.3", "1.2.3.1", "1.2.3.4", "ACC-1"), (image.StudyInstanceUid, image.SeriesInstanceUid, image.SopInstanceUid, image.StudyAccessionNumber));
                Assert.Equal(("Rex^Max", "P-7", "Vet^Anna"), (image.Dataset.GetSingleValueOrDefault(DicomTag.PatientName, ""), image.PatientUid, image.ReferringPhysician));
                Assert.Equal(("CHEST", "VD"), ((string)image.BodyPart, image.View));
                // Created joins the date in (0008,0012) with the time in (0008,0013). So 20240131
                // and 101502 give 31 January 2024, 10:15:02. SeriesCreated reads (0008,0021) and
                // (0008,0031), and the short time "0930" becomes 09:30:00.
                Assert.Equal(new DateTime(2024, 1, 31, 10, 15, 2), image.Created);
                Assert.Equal(new DateTime(2024, 1, 30, 9, 30, 0), image.SeriesCreated);
                // Both (0018,1164) 0.1\0.2 and (0028,0030) 0.5\0.5 are present, and the result
                // 0.1/0.2 shows that (0018,1164) wins.
                Assert.Equal((0.1m, 0.2m), (image.RowSpacing, image.ColumnSpacing));

                // None of these elements were written, so these are the defaults: empty strings,
                // modality "DX", series number 1, and a null exposure date.
                Assert.Equal(("", "DX", 1, ""), (image.Comments, image.SeriesModality, image.SeriesNumber, image.SeriesDescription));
                Assert.Null(image.ExposureDate);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FallsBackToPixelSpacingAndRefusesABodyPartThatIsNoCodeString()
        {
            // Without (0018,1164), the spacing comes from (0028,0030). The body part "chest" is
            // lower case.
            var path = new Part10File()
                .Text(0x0018, 0x0015, "CS", "chest")
                .Text(0x0028, 0x0030, "DS", "0.5\\0.25")
                .Save();
            try
            {
                var image = new DicomImageHost(path);

                Assert.Equal((0.5m, 0.25m), (image.RowSpacing, image.ColumnSpacing));
                Assert.Null(image.SeriesCreated);
                // With no creation date element, Created falls back to DateTime.MinValue while
                // SeriesCreated stays null.
                Assert.Equal(DateTime.MinValue, image.Created);
                // The constructor succeeded, so the check on the code string happens when BodyPart
                // is read, inside the lambda.
                Assert.Throws<DicomCompatibilityException>(() => image.BodyPart);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CompressedFilesAreRefused()
        {
            // Only the transfer syntax UID in the meta header differs from an accepted file. The
            // exception message must mention "compressed".
            var jpeg = new Part10File().Image("MONOCHROME2", 8).Save("1.2.840.10008.1.2.4.50");
            // Pixel data of undefined length (0xFFFFFFFF), the encapsulated form, is refused even
            // under the default uncompressed transfer syntax.
            var encapsulated = new Part10File().Bytes(0x7FE0, 0x0010, "OB", new byte[0], undefinedLength: true).Save();
            try
            {
                Assert.Contains("compressed", Assert.Throws<NotSupportedException>(() => new DicomImageHost(jpeg)).Message);
                Assert.Throws<NotSupportedException>(() => new DicomImageHost(encapsulated));
            }
            finally
            {
                File.Delete(jpeg);
                File.Delete(encapsulated);
            }
        }

        [Fact]
        public void ConventionsDropAnEmptyVoiLutSequenceAndExtraRows()
        {
            // An empty VOI LUT Sequence, plus Rows written with two values, 512 and 512.
            var path = new Part10File()
                .Bytes(0x0028, 0x3010, "SQ", new byte[0])
                .Numbers(0x0028, 0x0010, 512, 512)
                .Save();
            var plain = new Part10File().Numbers(0x0028, 0x0010, 512).Save();
            try
            {
                var dataset = DicomFile.Open(path).Dataset;
                // A true result reports that the dataset changed. Afterwards the empty sequence is
                // removed and Rows keeps only its first value.
                Assert.True(dataset.EnsureDicomConventions());
                Assert.False(dataset.Contains(DicomTag.VOILUTSequence));
                Assert.True(dataset.TryGetValues<ushort>(DicomTag.Rows, out var rows));
                Assert.Equal(new ushort[] { 512 }, rows);

                // A dataset that needs no change returns false, and a null dataset throws
                // ArgumentNullException.
                Assert.False(DicomFile.Open(plain).Dataset.EnsureDicomConventions());
                Assert.Throws<ArgumentNullException>(() => LibraryUtils.EnsureDicomConventions(null));
            }
            finally
            {
                File.Delete(path);
                File.Delete(plain);
            }
        }
    }
}
