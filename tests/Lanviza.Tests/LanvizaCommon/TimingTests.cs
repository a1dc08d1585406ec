/*
 * Checks Throttle, TaskDebounce and both Debounce forms with a 100 ms delay: a burst of requests
 * runs once, Debounce<T> uses the last parameter, errors go to the error handler, and Stop or
 * Dispose prevents later runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lanviza.Utils;
using Xunit;

namespace Lanviza.Tests.LanvizaCommon
{
    public class TimingTests
    {
        private static readonly TimeSpan Delay = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// Polls every 50 ms for up to 100 tries, about 5 seconds, then waits 300 ms more so that
        /// an unwanted extra run would still show. It never throws on timeout; the assertions that
        /// follow report the failure.
        /// </summary>
        private static async Task WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                await Task.Delay(50);
            await Task.Delay(300);
        }

        [Fact]
        public async Task ThrottleRunsOnceForABurstOfRequests()
        {
            int runs = 0;
            // Interlocked is used because the task may run on another thread.
            var throttle = new Throttle(() => { Interlocked.Increment(ref runs); return Task.CompletedTask; }, e => Task.CompletedTask, Delay);

            for (int i = 0; i < 5; i++)
                throttle.Schedule();
            await WaitFor(() => runs > 0);

            Assert.Equal(1, runs);
        }

        [Fact]
        public async Task ThrottleHandsTaskErrorsToTheErrorHandler()
        {
            Exception caught = null;
            var throttle = new Throttle(Delay);

            // The error is not thrown to the caller; it reaches the error handler.
            await throttle.Schedule(() => throw new InvalidOperationException("boom"), e => { caught = e; return Task.CompletedTask; });
            await WaitFor(() => caught != null);

            Assert.Equal("boom", caught.Message);
        }

        [Fact]
        public async Task DebounceRunsOnceWithTheLastParameters()
        {
            int runs = 0, last = 0;
            // Three calls inside one delay collapse into a single run with the last parameter, 3.
            using var debounce = new Debounce<int>(Delay, p => { runs++; last = p; }, e => { });

            for (int i = 1; i <= 3; i++)
                debounce.Schedule(i);
            await WaitFor(() => runs > 0);

            Assert.Equal((1, 3), (runs, last));
        }

        [Fact]
        public async Task DebounceReportsErrorsAndStopsAfterDispose()
        {
            Exception caught = null;
            var debounce = new Debounce(Delay, () => throw new InvalidOperationException("boom"), e => caught = e);

            // Schedule returns true while the debounce is alive and false after Dispose.
            Assert.True(debounce.Schedule());
            await WaitFor(() => caught != null);
            debounce.Dispose();

            Assert.Equal("boom", caught.Message);
            Assert.False(debounce.Schedule());
        }

        [Fact]
        public async Task StoppedDebounceDoesNotRun()
        {
            int runs = 0;
            using var debounce = new Debounce(Delay, () => runs++, e => { });

            debounce.Schedule();
            // Stop cancels the pending run. The 400 ms wait is four times the delay.
            debounce.Stop();
            await Task.Delay(400);

            Assert.Equal(0, runs);
        }

        [Fact]
        public async Task TaskDebounceRunsOnceForABurst()
        {
            int runs = 0;
            var debounce = new TaskDebounce(Delay, () => { Interlocked.Increment(ref runs); return Task.CompletedTask; }, e => { });

            for (int i = 0; i < 5; i++)
                debounce.Schedule();
            await WaitFor(() => runs > 0);

            Assert.Equal(1, runs);
        }
    }
}
