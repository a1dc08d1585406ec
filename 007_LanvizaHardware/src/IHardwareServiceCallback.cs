/*
 * Callbacks from the hardware service for log lines, shot progress and sensor state; the progress
 * callback answers through an out flag whether to cancel.
 */
namespace Lanviza.Hardware
{
    public delegate void LogAddedDelegate(string message);

    public delegate void TakeShotProgressReportedDelegate(string message, double percentDone, out bool shouldCancel);

    public interface IHardwareServiceCallback
    {
        void Log(string message);

        void TakeShotProgress(string message, double percentDone, out bool shouldCancel);

        void OnStateChanged(SensorState state);
    }
}
