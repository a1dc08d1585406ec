/*
 * Delays an async action until Schedule has not been called for the given delay, by cancelling the
 * pending wait on each call and starting a new one. Once the action has begun it is not cancelled,
 * and its failures go to onError.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lanviza.Utils
{
    public class TaskDebounce
    {
        private readonly TimeSpan _delay;
        private readonly Func<Task> _action;
        private readonly Action<Exception> _onError;
        private int _scheduling;
        private CancellationTokenSource _cancel = new();

        public TaskDebounce(TimeSpan delay, Func<Task> action, Action<Exception> onError)
        {
            _delay = delay;
            _action = action;
            _onError = onError;
        }

        public void Schedule()
        {
            // A call that arrives while another is swapping the token source returns at once and
            // is dropped.
            if (Interlocked.CompareExchange(ref _scheduling, 1, 0) == 1) {return;}
            try
            {
                _cancel.Cancel();
                _cancel = new CancellationTokenSource();
                // Not awaited: it runs up to the Task.Delay await and returns, so Schedule never
                // blocks for the delay.
                Schedule(_cancel.Token);
            }
            finally
            {
                _scheduling = 0;
            }
        }

        private async Task Schedule(CancellationToken token)
        {
            try
            {
                // Only the delay observes the token. A cancelled wait ends silently, and an
                // OperationCanceledException thrown by the action is swallowed as well.
                await Task.Delay(_delay, token).ConfigureAwait(false);
                await _action().ConfigureAwait(false);
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                _onError(e);
            }
        }
    }
}
