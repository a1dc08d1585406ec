/*
 * Runs a task once a quiet period has passed since the latest request, with at most one background
 * loop active. Schedule calls record the request time under a one-slot semaphore, and the
 * overloads that take arguments also replace the stored task, handler and delay. Only a call that
 * finds no loop running starts WaitThenRun on the thread pool. The loop snapshots shared state,
 * waits out the remaining quiet time, runs the task, and repeats if another request arrived during
 * the run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lanviza.Utils
{
    public class Throttle
    {
        private TimeSpan _delay;
        private readonly SemaphoreSlim _mutex = new(1, 1);
        /// <summary>
        /// True from the moment a loop starts until that loop finishes with no newer request; read
        /// and written only under _mutex.
        /// </summary>
        private bool _isRunning;
        private DateTime _lastRequest;
        private Func<Task> _task;
        private Func<Exception, Task> _error;

        public Throttle(TimeSpan delay)
        {
            _delay = delay;
        }

        public Throttle(Func<Task> task, Func<Exception, Task> error, TimeSpan delay)
        {
            _task = task;
            _error = error;
            _delay = delay;
        }

        public TimeSpan Delay => _delay;

        public async Task Schedule(Func<Task> task, Func<Exception, Task> error)
        {
            await Schedule(task, error, _delay);
        }

        public async Task Schedule(Func<Task> task, Func<Exception, Task> error, TimeSpan delay)
        {
            await _mutex.WaitAsync().ConfigureAwait(false);
            _lastRequest = DateTime.UtcNow;
            _task = task;
            _error = error;
            _delay = delay;

            if (_isRunning)
            {
                _mutex.Release();
                return;
            }

            _isRunning = true;
            _mutex.Release();
            // Not awaited, so Schedule returns once the request is recorded, before the task runs.
            Task.Run(() => WaitThenRun(delay));
        }

        /// <summary>
        /// Reuses the stored task, handler and delay set by the second constructor or an earlier
        /// Schedule.
        /// </summary>
        public void Schedule()
        {
            _mutex.Wait();
            _lastRequest = DateTime.UtcNow;

            if (_isRunning)
            {
                _mutex.Release();
                return;
            }

            _isRunning = true;
            _mutex.Release();
            Task.Run(() => WaitThenRun(_delay));
        }

        public async Task ScheduleAsync()
        {
            await Schedule(_task, _error, _delay);
        }

        private async Task WaitThenRun(TimeSpan delay)
        {
            bool run = true;
            while (run)
            {
                await Task.Delay(delay).ConfigureAwait(false);

                await _mutex.WaitAsync().ConfigureAwait(false);
                DateTime lastRequest = _lastRequest;
                Func<Task> task = _task;
                Func<Exception, Task> error = _error;
                // Picks up the newest delay, replacing the remaining time computed in the previous
                // pass.
                delay = _delay;
                _mutex.Release();

                TimeSpan diff = DateTime.UtcNow - lastRequest;

                // With a 500 ms delay and requests at 0 and 300 ms, the wake at 500 ms sees a diff
                // of 200, so the loop waits 300 more. At 800 ms the diff is 500 and the task runs.
                if (diff >= delay)
                {
                    try
                    {
                        await task();
                    }
                    catch (Exception e)
                    {
                        await error(e);
                    }
                    finally
                    {
                        await _mutex.WaitAsync().ConfigureAwait(false);
                        // Stops only if no request came in during the run; otherwise _isRunning
                        // stays true, so no second loop starts, and this loop waits and runs
                        // again.
                        if (lastRequest == _lastRequest)
                        {
                            run = _isRunning = false;
                        }
                        _mutex.Release();
                    }
                }
                else
                {
                    delay -= diff;
                }
            }
        }
    }
}
