/*
 * Turns service callbacks for log lines, shot progress and sensor state into events that local
 * code subscribes to.
 */
using System;
using Lanviza.Common;

namespace Lanviza.Hardware
{
    public class HardwareServiceCallback : IHardwareServiceCallback
    {
        public event LogAddedDelegate LogAdded;
        public event TakeShotProgressReportedDelegate TakeShotProgressReported;

        public event Action<SensorState> StateChanged;

        public void Log(string message)
        {
            this.LogAdded?.Invoke(message);
        }

        public void TakeShotProgress(string message, double percentDone, out bool shouldCancel)
        {
            // Presetting shouldCancel assigns the out parameter even with no subscriber; with
            // several subscribers, the last one to run decides the value.
            shouldCancel = false;
            this.TakeShotProgressReported?.Invoke(message, percentDone, out shouldCancel);
        }

        public void OnStateChanged(SensorState state)
        {
            this.StateChanged?.Invoke(state);
        }
    }
}
