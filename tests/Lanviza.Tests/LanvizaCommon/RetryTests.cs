/*
 * Checks MiscUtils.Retry: it stops at the first true result, and otherwise it gives up with false.
 */
using System;
using System.Threading.Tasks;
using Lanviza.Common.Utils;
using Xunit;

namespace Lanviza.Tests.LanvizaCommon
{
    public class RetryTests
    {
        [Fact]
        public async Task RetryStopsAtTheFirstSuccessAndGivesUpAfterTheRetries()
        {
            int calls = 0;
            // The third call succeeds, so the loop ends there with three calls, even though five
            // retries were allowed.
            Assert.True(await MiscUtils.Retry(() => Task.FromResult(++calls == 3), 5, TimeSpan.FromMilliseconds(1)));
            Assert.Equal(3, calls);

            calls = 0;
            Assert.False(await MiscUtils.Retry(() => Task.FromResult(++calls < 0), 2, TimeSpan.FromMilliseconds(1)));
            // Two retries mean three calls in all, the first try plus two retries, before false.
            Assert.Equal(3, calls);
        }
    }
}
