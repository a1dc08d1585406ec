/*
 * Broadcasts text as single UDP datagrams to the limited broadcast address on a fixed port,
 * leaving the local port for the system to choose. Encoding.ASCII turns characters outside ASCII
 * into '?' bytes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Lanviza.Common.Network.Udp
{
    public class UdpSender : IDisposable
    {
        private readonly UdpClient _udpClient;
        private readonly IPEndPoint _broadcastIpEndPoint;

        public UdpSender(int portNumber)
        {
            if (portNumber <= 0)
            {
                throw new ArgumentException(nameof(portNumber));
            }

            _udpClient = new UdpClient();
            _broadcastIpEndPoint = new IPEndPoint(IPAddress.Broadcast, portNumber);
        }

        public async Task SendAsync(string message)
        {
            var messageBytes = Encoding.ASCII.GetBytes(message);
            await _udpClient.SendAsync(messageBytes, messageBytes.Length, _broadcastIpEndPoint);
        }

        public void Dispose()
        {
            _udpClient?.Close();
        }
    }
}
