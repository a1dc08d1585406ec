/*
 * Polls a sensor's IP address on a timer and tracks whether it answers pings, exposing the result
 * as State and awaiting a supplied handler whenever State changes. The timer ticks at once and
 * then every PERIOD_S seconds, and a busy flag keeps ticks from overlapping.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Lanviza.Hardware;


namespace Lanviza.Services
{
    /// <summary>
    /// class to monitor the sensor ip address and report whether it is pingable.
    /// </summary>
    public class IPPinger : ISensorIPConnection, IDisposable
    {
        public IPPinger(ILogger log, IPingService ping, IAsyncSensor sensorRuntime, SensorParameters panel, 
            Func<ConnectionState, Task> onConnectionStateChanged)
        {

            _timer = new Timer(
                async _ =>
                {
                    // a tick that comes while the last one still runs is skipped
                    if (Interlocked.Exchange(ref _busy, 1) == 1) return;
                    var currentState = State;
                    try
                    {
                        // The sensor runtime is asked for the address only while not Connected;
                        // once connected, the cached address is reused, so a changed address is
                        // noticed only after a ping fails.
                        var ip = State == ConnectionState.Connected ? _latestIP : await sensorRuntime.GetIPAddress(panel);
                        _latestIP = ip;
                        // IPAddress.None, the initial cached value, counts as disconnected without
                        // sending a ping.
                        var connected =  ip != IPAddress.None && await ping.Ping(ip, PING_TIMEOUT_MS);
                        State = connected 
                              ? ConnectionState.Connected 
                              : ConnectionState.Disconnected;
                    }
                    catch (Exception ex)
                    {
                        log.LogError(ex, "Failed to ping {0} of {1}.", panel, sensorRuntime);
                        // A failure while getting the address or pinging sets Unknown, which
                        // counts as a transition if the earlier state differed.
                        State = ConnectionState.Unknown;
                    }
                    // currentState was read before this tick, so the handler runs only on a real
                    // change; its exceptions are logged so the busy flag below is still cleared.
                    try { if (currentState != State) await onConnectionStateChanged(State); }
                    catch (Exception ex) { log.LogError(ex, "Failed connection state changed handler."); }
                    Interlocked.Exchange(ref _busy, 0);
                },
                null,
                System.TimeSpan.Zero,
                System.TimeSpan.FromSeconds(PERIOD_S)
            );
            
        }



        public ConnectionState State { get; private set; }

        public void Dispose()
        {
            // Repeated calls are harmless because the timer reference is cleared after disposal.
            if (_timer == null) return;
            _timer.Dispose();
            _timer = null;
        }

        private const int PING_TIMEOUT_MS = 4000;
        private const int PERIOD_S = 4;
        private Timer _timer;
        private IPAddress _latestIP = IPAddress.None;
        private int _busy;
    }

}
