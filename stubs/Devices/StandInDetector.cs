// Stand-in for an X-ray detector (a flat panel on the network) and its runtime: its state, the
// state its runtime reports, its IP address and whether the runtime can report state are set by
// hand, and every set of State raises StateChanged.
using System;
using System.Net;
using System.Threading.Tasks;
using Lanviza.Hardware;

namespace Devices
{
    public class StandInDetector : IConfiguredSensor, IAsyncSensor
    {
        private SensorState _state;

        public IAsyncSensor Runtime => this;

        public SensorParameters Parameters { get; } = new SensorParameters();

        public SensorState State
        {
            get => this._state;
            set
            {
                this._state = value;
                this.StateChanged?.Invoke(this, value);
            }
        }

        public event Action<IConfiguredSensor, SensorState> StateChanged;

        public SensorState RuntimeState { get; set; }

        public IPAddress IPAddress { get; set; } = IPAddress.Loopback;

        public bool CanGetSensorState { get; set; } = true;

        public Task<IPAddress> GetIPAddress(SensorParameters parameters) => Task.FromResult(this.IPAddress);

        public SensorState GetSensorState(SensorParameters parameters) => this.RuntimeState;
    }
}
