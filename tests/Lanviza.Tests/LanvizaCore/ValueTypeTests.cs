/*
 * Checks the DICOM value-type wrappers. Each VR class accepts a valid text and throws
 * DicomCompatibilityException on a forbidden character or on one character past its length limit.
 * The enum-backed code strings parse from and format to their DICOM text, and equality depends on
 * both the concrete type and the value.
 */
using System;
using System.Collections.Generic;
using Lanviza.Core;
using Xunit;

namespace Lanviza.Tests.LanvizaCore
{
    public class ValueTypeTests
    {
        /// <summary>
        /// Builds the wrapper for a VR name so that the theories can share one table. LT is made
        /// through a conversion from string instead of a constructor.
        /// </summary>
        private static DicomCompatible Make(string vr, string text) => vr switch
        {
            "AE" => new ApplicationEntity(text),
            "CS" => new CodeString(text),
            "SH" => new ShortString(text),
            "LO" => new LongString(text),
            "ST" => new ShortText(text),
            "LT" => (LongText)text,
            _ => throw new ArgumentException(vr)
        };

        /// <summary>
        /// Each invalid value breaks one rule: a backslash in AE and LO, lower case in CS, a line
        /// feed in SH, BEL in ST, NUL in LT, and an all-space AE. The valid values show that SH
        /// allows ESC, ST allows CR, LF and tab, and LT allows a backslash and form feed.
        /// </summary>
        [Theory]
        [InlineData("AE", "PACS_1", "PACS\\1")]
        [InlineData("AE", "PACS 1", "   ")]
        [InlineData("CS", "CHEST_PA 2", "Chest")]
        [InlineData("SH", "Room \u001B$B1", "Room\n1")]
        [InlineData("LO", "Acme Imaging, Inc.", "Acme\\Imaging")]
        [InlineData("ST", "Line one\r\nLine two\tend", "Bell\a")]
        [InlineData("LT", "A\\B\fC", "Null\0")]
        public void EachRuleAcceptsAValidValueAndRejectsABreak(string vr, string valid, string invalid)
        {
            Assert.Equal(valid, Make(vr, valid).ToDicomString());
            Assert.Throws<DicomCompatibilityException>(() => Make(vr, invalid));
        }

        [Theory]
        [InlineData("AE", 16)]
        [InlineData("CS", 16)]
        [InlineData("SH", 16)]
        [InlineData("LO", 64)]
        [InlineData("ST", 1024)]
        [InlineData("LT", 10240)]
        public void LengthLimits(string vr, int maximum)
        {
            // A value exactly at the limit is accepted, and one more character throws.
            Make(vr, new string('A', maximum));
            Assert.Throws<DicomCompatibilityException>(() => Make(vr, new string('A', maximum + 1)));
        }

        [Fact]
        public void EmptyTextIsNotValidated()
        {
            // An empty string is accepted even though an all-space AE is rejected.
            Assert.Equal(string.Empty, new ApplicationEntity(string.Empty).ToDicomString());
        }

        [Fact]
        public void ParsedCodeStrings()
        {
            // The full word Male parses to the code M, and null gives Unspecified.
            Assert.Equal("M", PatientSex.Parse("Male").ToDicomString());
            Assert.Equal(Sex.Unspecified, PatientSex.Parse(null).Value);
            // Neutered parsing is case-sensitive: lower-case altered maps to Unknown rather than
            // Altered and does not throw.
            Assert.Equal(SexNeutered.Altered, PatientSexNeutered.Parse("ALTERED").Value);
            Assert.Equal(SexNeutered.Unknown, PatientSexNeutered.Parse("altered").Value);

            Assert.Equal("R", BodyPartLaterality.Parse("R").ToDicomString());
            Assert.Equal(Laterality.Unknown, BodyPartLaterality.Parse(" ").Value);
            // Laterality instead throws InvalidOperationException on a lower-case l, while a blank
            // maps to Unknown.
            Assert.Throws<InvalidOperationException>(() => BodyPartLaterality.Parse("l"));
            Assert.Equal(ImageLaterality.Unpaired, BodyPartImageLaterality.Parse("U").Value);
            Assert.Equal("B", new BodyPartImageLaterality(ImageLaterality.Both).ToDicomString());

            // 01 means lossy compression occurred, an empty string means none, and any other code
            // throws.
            Assert.Equal(LossyCompression.Occured, LossyCompressionCodeString.Parse("01").Value);
            Assert.Equal(LossyCompression.None, LossyCompressionCodeString.Parse(string.Empty).Value);
            Assert.Throws<DicomCompatibilityException>(() => LossyCompressionCodeString.Parse("02"));

            Assert.Equal("LOG", PixelIntensityRelatioshipCodeString.Parse("LOG").ToDicomString());
            // Blank text maps to Linear, but null throws.
            Assert.Equal(PixelIntensityRelationship.Linear, PixelIntensityRelatioshipCodeString.Parse(" ").Value);
            Assert.Throws<DicomCompatibilityException>(() => PixelIntensityRelatioshipCodeString.Parse(null));
        }

        [Fact]
        public void EveryFilmSizeRoundTripsThroughItsText()
        {
            // Every PrinterFilmSize value must format and parse back to itself. A size name that
            // is not in the table raises KeyNotFoundException.
            foreach (PrinterFilmSize size in Enum.GetValues(typeof(PrinterFilmSize)))
                Assert.Equal(size, ((FilmSize)new FilmSize(size).ToDicomString()).Value);
            Assert.Equal("14INX17IN", new FilmSize(PrinterFilmSize._14x17in).ToDicomString());
            Assert.Throws<KeyNotFoundException>(() => (FilmSize)"B5");
        }

        [Fact]
        public void PrintFormats()
        {
            Assert.Equal(PrintOrientation.Landscape, ((FilmOrientation)"LANDSCAPE").Value);
            // Orientation text is case-sensitive, so lower-case portrait fails with
            // FormatException.
            Assert.Throws<FormatException>(() => (FilmOrientation)"portrait");

            // The text lists columns before rows, so 3,2 means 3 columns and 2 rows. A missing
            // count fails to parse, and a zero dimension is rejected when constructing.
            StandardImageDisplayFormat format = "STANDARD\\3,2";
            Assert.Equal((2, 3), (format.Rows, format.Columns));
            Assert.Equal("STANDARD\\3,2", format.ToDicomString());
            Assert.Throws<FormatException>(() => (StandardImageDisplayFormat)"STANDARD\\3");
            Assert.Throws<ArgumentException>(() => new StandardImageDisplayFormat(0, 1));
        }

        [Fact]
        public void EnumCodes()
        {
            Assert.Equal("US", new RescaleTypeLongString(RescaleType.Unspecified).ToDicomString());
            Assert.Equal("VETERINARIAN", new PatientResponsiblePersonRoleCodeString(PatientResponsiblePersonRole.Veterinarian).ToDicomString());
            // An enum value with no code, 99 here, throws.
            Assert.Throws<DicomCompatibilityException>(() => new PatientResponsiblePersonRoleCodeString((PatientResponsiblePersonRole)99));
            // The default constructors carry preset values: MONOCHROME2, and DERIVED PRIMARY for
            // the two image type parts.
            Assert.Equal("MONOCHROME2", new PhotometricInterpretationCodeString().ToDicomString());
            var type = new ImageType();
            Assert.Equal("DERIVED PRIMARY", $"{type.PixelData} {type.PatientExamination}");
            Assert.Equal("42", ((DatabaseID)42).ToDicomString());
        }

        [Fact]
        public void EqualityNeedsTheSameTypeAndValue()
        {
            Assert.Equal(new LongString("Dog"), new LongString("Dog"));
            // A LongString and a Breed with the same text are unequal, so equality also checks the
            // concrete type.
            Assert.NotEqual<object>(new LongString("Dog"), new Breed("Dog"));
            Assert.NotEqual(new Species("Dog"), new Species("Cat"));
        }
    }
}
