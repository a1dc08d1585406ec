/*
 * Lets a task run unawaited while still observing its failure: any exception goes to the handler,
 * or is dropped when no handler is given.
 */
using System;
using System.Threading.Tasks;

namespace Lanviza.Common.Utils
{
    public static class TaskUtils
    {
        public async static void SafeRunAndForget(this Task task, Action<Exception> handler = null)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                handler?.Invoke(ex);
            }
        }
    }
}
