/*
 * Checks that each On call of GeneratorCallback raises the matching event with the same arguments.
 */
using System.Collections.Generic;
using Lanviza.Hardware;
using Xunit;

namespace Lanviza.Tests.LanvizaHardware
{
    public class GeneratorCallbackTests
    {
        [Fact]
        public void EachCallRaisesItsOwnEvent()
        {
            // One handler on each of the eleven events, and each handler records a tagged string.
            var callback = new GeneratorCallback();
            var seen = new List<string>();
            callback.VoltageChanged += v => seen.Add($"kV {v}");
            callback.MasChanged += v => seen.Add($"mAs {v}");
            callback.CurrentChanged += v => seen.Add($"mA {v}");
            callback.ExposureTimeChanged += v => seen.Add($"ms {v}");
            callback.PrepChanged += v => seen.Add($"prep {v}");
            callback.ExposureChanged += v => seen.Add($"exposure {v}");
            callback.Error += v => seen.Add($"error {v}");
            callback.LatchedError += v => seen.Add($"latched {v}");
            callback.AecChanged += v => seen.Add($"aec {v}");
            // This event carries three flags, which are recorded in argument order.
            callback.AecFieldChanged += (l, c, r) => seen.Add($"fields {l} {c} {r}");
            callback.FocalChanged += v => seen.Add($"focal {v}");

            callback.OnVoltageChanged(70);
            callback.OnMasChanged(2.5f);
            callback.OnCurrentChanged(200);
            callback.OnExposureTimeChanged(10);
            callback.OnPrepChanged(true);
            callback.OnExposureChanged(false);
            callback.OnError("e1");
            callback.OnLatchedError("e2");
            callback.OnAecChanged(true);
            callback.OnAecFieldChanged(true, false, true);
            callback.OnFocalChanged(false);

            // The exact order and count prove that each call raised only its own event, and only
            // once.
            Assert.Equal(new[]
            {
                "kV 70", "mAs 2.5", "mA 200", "ms 10", "prep True", "exposure False", "error e1", "latched e2",
                "aec True", "fields True False True", "focal False"
            }, seen);
        }
    }
}
