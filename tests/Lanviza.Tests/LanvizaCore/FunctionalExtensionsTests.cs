/*
 * Checks that Safe returns the function's value, or the fallback when it throws, and that SafeMap
 * also passes the thrown exception to its error callback and does not call it on success.
 */
using System;
using Lanviza.Core;
using Xunit;

namespace Lanviza.Tests.LanvizaCore
{
    public class FunctionalExtensionsTests
    {
        [Fact]
        public void SafeReturnsTheFallbackOnFailure()
        {
            Assert.Equal(3, FunctionalExtensions.Safe(() => 3, -1));
            Assert.Equal(-1, FunctionalExtensions.Safe<int>(() => throw new InvalidOperationException(), -1));
        }

        [Fact]
        public void SafeMapReportsTheFailure()
        {
            Exception reported = null;
            Assert.Equal(4, "four".SafeMap(s => s.Length, -1, e => reported = e));
            Assert.Null(reported);
            Assert.Equal(-1, "four".SafeMap<string, int>(s => int.Parse(s), -1, e => reported = e));
            Assert.IsType<FormatException>(reported);
        }
    }
}
