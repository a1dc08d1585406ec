/*
 * Pings an address, with a default timeout of 2000, and reports whether it answered.
 */
using System.Net;
using System.Threading.Tasks;

namespace Lanviza.Services
{
    public interface IPingService
    {
        Task<bool> Ping(IPAddress address, int timeout = 2000);
    }
}
