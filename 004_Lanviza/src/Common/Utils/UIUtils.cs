/*
 * Dispatcher helpers. DoEvents runs a nested frame that an ExitFrame callback ends, draining
 * queued work above Background priority. Run executes an action inline when no dispatcher is given
 * or the caller is already on the dispatcher's thread, and otherwise marshals it there.
 */
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Lanviza.Common.Utils
{
    public static class UIUtils
    {
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            // ExitFrame is queued at Background priority, so input, rendering and other
            // higher-priority items already queued run before it stops the frame.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        private static object ExitFrame(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }

        public static async Task Run(this Dispatcher dispatcher, System.Action action)
        {
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                await dispatcher.InvokeAsync(action);
            }
        }

        public static async Task Run(this Dispatcher dispatcher, System.Func<Task> task)
        {
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                await task();
            }
            else
            {
                // InvokeAsync returns an operation whose result is the Task from task(). The outer
                // await waits for the call to run, and the inner await waits for that task to
                // finish.
                await await dispatcher.InvokeAsync(task);
            }
        }
   }
}
