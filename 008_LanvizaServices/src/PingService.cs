/*
 * Wraps the Ping class as an async check that an address answers an echo within the timeout,
 * treating every non-success status as false.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Lanviza.Services
{
    public class PingService : IPingService
    {
        public async Task<bool> Ping(IPAddress address, int timeout = 2000)
        {
            using (var ping = new Ping())
            {
                PingReply reply = await ping.SendPingAsync(address, timeout);
                return reply.Status == IPStatus.Success;
            }
        }
    }
}
