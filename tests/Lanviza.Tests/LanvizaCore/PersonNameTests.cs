/*
 * Checks how PersonName builds and parses caret-separated DICOM names: part order, dropped
 * trailing parts, trimming, splitting a single full name on whitespace, and the rules that raise
 * DicomCompatibilityException.
 */
using System.Text;
using Lanviza.Core;
using Xunit;

namespace Lanviza.Tests.LanvizaCore
{
    public class PersonNameTests
    {
        [Fact]
        public void PartsAreJoinedInDicomOrder()
        {
            // Parts are joined in the order last, first, middle, prefix, suffix.
            Assert.Equal("Doe^John^Q^Dr^Jr", new PersonName(Encoding.UTF8, "Doe", "John", "Q", "Dr", "Jr").ToDicomString());
            // Trailing empty parts are dropped, while inner empty parts keep their carets, as in
            // Doe^^^Dr.
            Assert.Equal("Doe^John", new PersonName(Encoding.UTF8, "Doe", "John", null).ToDicomString());
            Assert.Equal("Doe^^^Dr", new PersonName(Encoding.UTF8, "Doe", null, null, "Dr").ToDicomString());
        }

        [Fact]
        public void ParseSplitsAndTrimsTheParts()
        {
            // Parse trims each part and fills the missing trailing parts with empty strings.
            var name = PersonName.Parse(" Doe ^John^^Dr");
            Assert.Equal(("Doe", "John", "", "Dr", ""), (name.Value.Last, name.Value.First, name.Value.Middle, name.Value.Prefix, name.Value.Suffix));
            Assert.Equal("Doe^John^^Dr", name.ToDicomString());
            // ToString puts the prefix first, then the last and first names, and skips empty
            // parts.
            Assert.Equal("Dr Doe John", name.Value.ToString());
        }

        [Fact]
        public void AFullNameIsSplitOnWhitespace()
        {
            Assert.Equal("Doe^John", new PersonName(Encoding.UTF8, "Doe  John").ToDicomString());
            // Words past the fifth are folded into the prefix; the last one is the suffix.
            Assert.Equal("a^b^c^d e^f", new PersonName(Encoding.UTF8, "a b c d e f").ToDicomString());
        }

        [Fact]
        public void PersonNameRules()
        {
            // Each of these is rejected: a 65-character component, a component with three =
            // separators (four groups), and a caret inside a part. Two separators, as in the last
            // line, are accepted.
            Assert.Throws<DicomCompatibilityException>(() => new PersonName(Encoding.UTF8, new string('a', 65), "John", null));
            Assert.Throws<DicomCompatibilityException>(() => new PersonName(Encoding.UTF8, "a=b=c=d", "John", null));
            Assert.Throws<DicomCompatibilityException>(() => new PersonName(Encoding.UTF8, "Doe^Smith", "John", "Q", "Dr", "Jr"));
            Assert.Equal("Yamada=山田=やまだ^Tarou", new PersonName(Encoding.UTF8, "Yamada=山田=やまだ", "Tarou", null).ToDicomString());
        }
    }
}
