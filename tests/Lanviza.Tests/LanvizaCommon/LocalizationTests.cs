/*
 * Checks three things: LocalizedEnumeration's choice between a resource string and a readable
 * member name, the ToReadable camel-case splitter, and value-only equality of Localized<T>.
 */
using System;
using System.Linq;
using System.Resources;
using Lanviza.Utils;
using Xunit;

namespace Lanviza.Tests.LanvizaCommon
{
    public class LocalizationTests
    {
        private enum Shade
        {
            LightGray,
            DarkGray
        }

        /// <summary>
        /// Returns text only for DarkGray and null for every other name, so one enumeration
        /// exercises both the resource path and the fallback.
        /// </summary>
        private class Resources : ResourceManager
        {
            public override string GetString(string name) => name == nameof(Shade.DarkGray) ? "Dunkelgrau" : null;
        }

        [Fact]
        public void EnumerationTakesResourceNamesOrReadableMemberNames()
        {
            // LightGray has no resource, so it falls back to its member name made readable, "Light
            // gray". DarkGray takes its resource string.
            var names = LocalizedEnumeration.Get<Shade>(new Resources()).Select(l => (l.Value, l.ToString())).ToArray();

            Assert.Equal(new[] { (Shade.LightGray, "Light gray"), (Shade.DarkGray, "Dunkelgrau") }, names);
        }

        [Theory]
        [InlineData("PatientName", "Patient name")]
        [InlineData("ImportDICOMFile", "Import DICOM file")]
        [InlineData("ABCReport", "ABC report")]
        public void ToReadableSplitsCamelCase(string camelCase, string readable)
        {
            Assert.Equal(readable, camelCase.ToReadable());
        }

        [Fact]
        public void LocalizedValuesCompareByValueOnly()
        {
            // The two values differ only in text, so equality, ==, and the hash code must all
            // ignore the text. Null comparisons are false for an instance and true for two nulls,
            // and the cast to int yields the value.
            var a = new Localized<int>(1, "one");
            var b = new Localized<int>(1, "eins");

            Assert.True(a == b);
            Assert.True(a.Equals((object)b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.False(a == new Localized<int>(2, "one"));
            Assert.False(a.Equals(null));
            Assert.False(a == null);
            Assert.True((Localized<string>)null == null);
            Assert.Equal(1, (int)a);
        }
    }
}
