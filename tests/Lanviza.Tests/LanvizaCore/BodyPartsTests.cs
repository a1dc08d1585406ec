using System;
using System.Collections.Generic;
using System.Linq;
using Lanviza.Core;
using Xunit;

namespace Lanviza.Tests.LanvizaCore
{
    public class BodyPartsTests
    {
        [Fact]
        public void EveryKeywordIsAValidCodeString()
        {
            // Building a list validates each of its keywords as CS; one bad keyword throws here.
            Assert.All(new[] { BodyParts.Human, BodyParts.LargeAnimal, BodyParts.SmallAnimal }, Assert.NotEmpty);
        }

        [Fact]
        public void LookupsGoThroughThePatientKindsList()
        {
            string Code(IEnumerable<BodyPart> parts, string keyword) =>
                parts.First(p => p.BodyPartExamined == keyword).Code;

            Assert.Equal("43799004", Code(BodyParts.Human, "CHEST"));
            Assert.Equal("816094009", Code(BodyParts.LargeAnimal, "CHEST"));
            Assert.Equal(2, BodyParts.SmallAnimal.Count(p => p.BodyPartExamined == "JAW"));
            // Keywords repeat within a list, so they cannot key a dictionary.
            Assert.Throws<ArgumentException>(() => BodyParts.SmallAnimal.ToDictionary(p => (string)p.BodyPartExamined));
        }
    }
}
