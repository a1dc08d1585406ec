/*
 * Tests the Zip extensions for two to five sequences, with and without a result selector. Each
 * stops at the shortest input.
 */
using System.Linq;
using Lanviza.Services;
using Xunit;

namespace Lanviza.Tests.LanvizaServices
{
    public class ZipExtensionsTests
    {
        [Fact]
        public void ZipsStopAtTheShortestSequence()
        {
            var numbers = new[] { 1, 2, 3 };
            var letters = new[] { "a", "b" };
            var flags = new[] { true, false, true };
            var chars = new[] { 'x', 'y', 'z' };

            // Three numbers against two letters give two pairs; the extra number is dropped.
            Assert.Equal(new[] { (1, "a"), (2, "b") }, ZipExtensions.Zip(numbers, letters));
            Assert.Equal(new[] { (1, true, 'x'), (2, false, 'y'), (3, true, 'z') }, numbers.Zip(flags, chars));
            Assert.Equal(new[] { (1, "a", true, 'x'), (2, "b", false, 'y') }, numbers.Zip(letters, flags, chars));
            // The selector receives all four items per position; the flag is ignored here.
            Assert.Equal(new[] { "1ax", "2by" }, numbers.Zip(letters, flags, chars, (n, l, f, c) => $"{n}{l}{c}"));
            // Passing the same sequence twice is allowed, and each copy is enumerated on its own.
            Assert.Equal(new[] { (1, "a", true, 'x', 1), (2, "b", false, 'y', 2) }, numbers.Zip(letters, flags, chars, numbers));
            // An empty sequence anywhere yields nothing.
            Assert.Empty(numbers.Zip(new int[0], chars));
        }
    }
}
