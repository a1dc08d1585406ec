/*
 * A sensor runtime that resolves its IP address asynchronously and, when CanGetSensorState is
 * true, reports its state synchronously.
 */
using System.Net;
using System.Threading.Tasks;

namespace Lanviza.Hardware
{
    public interface IAsyncSensor
    {
        Task<IPAddress> GetIPAddress(SensorParameters parameters);

        bool CanGetSensorState { get; }

        SensorState GetSensorState(SensorParameters parameters);
    }
}
