/*
 * Waits for one UDP datagram on a bound port and reports who sent it, giving up after a timeout in
 * seconds. ReceiveAsync races a wrapped BeginReceive against Task.Delay. On timeout it cancels the
 * receive, closes the socket and throws TimeoutException, so the instance cannot receive again.
 * DiscoverVpacs listens on port 1010 for five seconds and returns the sender's address.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Lanviza.Common.Network.Udp
{
    public class UdpReceiver : IDisposable
    {
        public const int ALIVE_UDP_PORT_NUMBER = 1010;

        private readonly UdpClient _udpClient;
        private readonly int _receiveTimeout;
        private CancellationTokenSource _cancelReceive;

        public UdpReceiver(int portNumber, int receiveTimeout)
        {
            if (portNumber <= 0)
            {
                throw new ArgumentException(nameof(portNumber));
            }

            _receiveTimeout = receiveTimeout;

            _udpClient = new UdpClient();
            try
            {
                // IPAddress.Any accepts datagrams on every local interface; if binding fails, for
                // example because the port is taken, the client is closed before the exception
                // propagates.
                _udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, portNumber));
            }
            catch
            {
                _udpClient.Close();
                throw;
            }
        }

        public async Task<IPEndPoint> ReceiveAsync()
        {
            // A fresh source for each call; the end callback checks it so that a receive cut short
            // by Close returns an empty result instead of calling EndReceive on the closed socket.
            _cancelReceive = new CancellationTokenSource();
            var receive = Task<UdpReceiveResult>.Factory.FromAsync(
                (callback, state) => _udpClient.BeginReceive(callback, state),
                ar =>
                {
                    if (_cancelReceive.IsCancellationRequested)
                    {
                        return default;
                    }

                    IPEndPoint remoteIpEndPoint = null;
                    return new UdpReceiveResult(_udpClient.EndReceive(ar, ref remoteIpEndPoint), remoteIpEndPoint);
                },
                null);

            var timeoutTokenSource = new CancellationTokenSource();
            var timeout = Task.Delay(TimeSpan.FromSeconds(_receiveTimeout), timeoutTokenSource.Token);
            if (await Task.WhenAny(receive, timeout) == timeout)
            {
                _cancelReceive.Cancel(false);
                _udpClient.Close();
                throw new TimeoutException("Receive timeout elapsed");
            }

            // Cancelling the delay stops its timer once the datagram has arrived.
            timeoutTokenSource.Cancel(false);
            // Dispose can also cancel the source while the call waits; then null is returned
            // instead of an endpoint.
            if (_cancelReceive.IsCancellationRequested)
            {
                return null;
            }

            return (await receive).RemoteEndPoint;
        }

        public static async Task<IPAddress> DiscoverVpacs()
        {
            using (var receiver = new UdpReceiver(ALIVE_UDP_PORT_NUMBER, RECEIVE_TIMEOUT_SECONDS))
            {
                return (await receiver.ReceiveAsync()).Address;
            }
        }

        private const int RECEIVE_TIMEOUT_SECONDS = 5;

        public void Dispose()
        {
            _cancelReceive?.Cancel();
            _cancelReceive?.Dispose();
            _udpClient?.Close();
        }
    }
}
