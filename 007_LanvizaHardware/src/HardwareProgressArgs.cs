/*
 * Immutable progress report holding a percentage, a message and a blink flag, all fixed when
 * constructed.
 */
namespace Lanviza.Hardware
{
    public class HardwareProgressArgs
    {
        public string Message{ get; }

        public double PercentDone { get; }

        public bool IsBlinking { get; }

        /// <summary>
        /// isBlinking may be omitted and is then false.
        /// </summary>
        public HardwareProgressArgs(double percentDone,string message, bool isBlinking = false)
        {
            this.PercentDone = percentDone;
            this.Message = message;
            this.IsBlinking = isBlinking;
        }
    }
}
