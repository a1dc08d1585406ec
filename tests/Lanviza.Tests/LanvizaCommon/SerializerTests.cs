/*
 * Checks that Serializer keeps arrays and shared object references through a JSON round trip,
 * reads plain arrays and null, and falls back to XML. It also checks that a missing file with an
 * upper-case .JSON extension makes FromFileAsync throw instead of looping.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Lanviza.Common.Utils;
using Xunit;

namespace Lanviza.Tests.LanvizaCommon
{
    public class Item
    {
        public string Name { get; set; }
    }

    public class Holder
    {
        public Item[] Items { get; set; }
        public Item[] SameItems { get; set; }
        public Item First { get; set; }
        public int[] Numbers { get; set; }
    }

    public class SerializerTests
    {
        [Fact]
        public void RoundTripKeepsArraysAndSharedReferences()
        {
            var items = new[] { new Item { Name = "a" }, new Item { Name = "b" } };
            // Items and SameItems are the same array, and First is the same object as Items[0], so
            // reference handling has something to preserve.
            var holder = new Holder { Items = items, SameItems = items, First = items[0], Numbers = new[] { 3, 1, 2 } };

            string json = holder.ToJsonString();
            // The $values and $ref markers in the text show that arrays are wrapped and that
            // repeated objects are written as references.
            Assert.Contains("$values", json);
            Assert.Contains("$ref", json);

            var copy = Serializer.FromJsonString<Holder>(json);
            Assert.Equal(new[] { "a", "b" }, new[] { copy.Items[0].Name, copy.Items[1].Name });
            Assert.Same(copy.Items, copy.SameItems);
            Assert.Same(copy.Items[0], copy.First);
            Assert.Equal(new[] { 3, 1, 2 }, copy.Numbers);
        }

        [Fact]
        public void ReadsPlainArraysAndNull()
        {
            // Arrays without a $values wrapper, and explicit nulls, still read back.
            var holder = Serializer.FromJsonString<Holder>("{\"Numbers\":[4,5],\"Items\":null}");

            Assert.Equal(new[] { 4, 5 }, holder.Numbers);
            Assert.Null(holder.Items);
        }

        [Fact]
        public void FallsBackToXmlWhenTextIsNotJson()
        {
            string xml = Serializer.ToXmlString(new Item { Name = "x" });

            // FromJsonString reads XML text too when the text is not JSON.
            Assert.Equal("x", Serializer.FromJsonString<Item>(xml).Name);
        }

        [Fact]
        public async Task MissingUpperCaseJsonFileFailsInsteadOfLooping()
        {
            // A random name, so the file surely does not exist. The upper-case extension is the
            // case under test.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".JSON");

            await Assert.ThrowsAsync<FileNotFoundException>(() => Serializer.FromFileAsync<Item>(file));
        }
    }
}
