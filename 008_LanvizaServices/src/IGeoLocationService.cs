/*
 * Checks whether the machine's country blocks cloud use, and reports the machine's location.
 */
using System.Threading.Tasks;

namespace Lanviza.Services
{
    public interface IGeoLocationService
    {
        bool IsCloudBlockedCountry { get; }

        Task<bool> CheckCloudBlockedCountry();

        string GetMachineCurrentLocation();
    }
}
