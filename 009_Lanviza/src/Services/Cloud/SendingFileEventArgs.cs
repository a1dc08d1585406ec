/*
 * Reports progress for one file being sent: its path, its state and a message.
 */
namespace Lanviza.Services.Cloud
{
    public class SendingFileEventArgs
    {
        public SendingFileEventArgs(string filePath, SendingState state, string message)
        {
            FilePath = filePath;
            State = state;
            Message = message;
        }

        public string FilePath { get; }
        public SendingState State { get; }
        public string Message { get; }

        /// <summary>
        /// Idle is the first member, so it is the default value, as GalnonixShot.State shows.
        /// </summary>
        public enum SendingState { Idle, Sending, Failed, Sent }
    }
}
