/*
 * Checks that HardwareServiceCallback turns service calls into events, and that TakeShotProgress
 * hands the handler's cancel answer back, reporting no cancel when no handler is attached.
 */
using Lanviza.Hardware;
using Xunit;

namespace Lanviza.Tests.LanvizaHardware
{
    public class HardwareServiceCallbackTests
    {
        [Fact]
        public void CallsBecomeEvents()
        {
            var callback = new HardwareServiceCallback();
            string log = null;
            SensorState? state = null;
            callback.LogAdded += m => log = m;
            callback.StateChanged += s => state = s;

            callback.Log("ready");
            callback.OnStateChanged(SensorState.Error);

            Assert.Equal("ready", log);
            Assert.Equal(SensorState.Error, state);
        }

        [Fact]
        public void TakeShotProgressReturnsTheHandlersAnswer()
        {
            var callback = new HardwareServiceCallback();
            // Called before any handler is attached, so the out value must come back false.
            callback.TakeShotProgress("reading", 10, out var cancelWithoutHandler);
            string message = null;
            double percent = 0;
            // The handler's delegate has an out parameter, so the lambda has to give explicit
            // parameter types.
            callback.TakeShotProgressReported += (string m, double p, out bool cancel) =>
            {
                message = m;
                percent = p;
                cancel = true;
            };

            callback.TakeShotProgress("reading", 40, out var shouldCancel);

            Assert.False(cancelWithoutHandler);
            Assert.True(shouldCancel);
            Assert.Equal("reading", message);
            Assert.Equal(40, percent);
        }
    }
}
