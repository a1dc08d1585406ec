// Stand-in for an X-ray generator plug-in, which drives a generator over a serial port. It
// connects on any port but a dead one, where it raises Error as a port with no generator would,
// and reports charging when told.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanviza.Hardware;
using log4net;

namespace Devices
{
    public class StandInGenerator : IGenerator
    {
        // The manager creates a new plug-in for every attempt, so the dead port is told to all.
        public static int DeadPort = -1;

        public IEnumerable<GeneratorModel> SupportedModels { get; } = new[]
        {
            new GeneratorModel("Stand-in HF", true, true, false, true, true, true)
        };

        public event Action<bool> ChargingChanged;

        public event Action<string> Error;

        public ILog Log { get; set; }

        public Task CreateService() => Task.CompletedTask;

        public Task ConnectTo(GeneratorModel model, int port)
        {
            if (port == DeadPort)
            {
                this.Error?.Invoke($"No answer from {model} on COM{port}");
                return Task.CompletedTask;
            }
            this.Log?.Debug($"Stand-in generator {model} on COM{port}");
            return Task.CompletedTask;
        }

        public void SetCharging(bool isCharging)
        {
            this.ChargingChanged?.Invoke(isCharging);
        }
    }
}
