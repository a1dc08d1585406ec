/*
 * Runs an action once after calls to Schedule have stopped arriving for a given delay, using a
 * Threading.Timer that starts disarmed. Each Schedule re-arms the timer for a single shot after
 * the delay, pushing back any pending run, and Stop disarms it. Exceptions from the action go to
 * onError. The generic variant also stores the latest argument for the callback to read when it
 * fires. After Dispose, Schedule and Stop return false without touching the timer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lanviza.Utils
{
    public class Debounce : IDisposable
	{
        private bool _isDisposed;

        private readonly TimeSpan _delay;
        private readonly Timer _timer;

        public Debounce(TimeSpan delay, Action action, Action<Exception> onError)
        {
			_delay = delay;
			// Infinite due time and period, so nothing runs until Schedule.
			_timer = new Timer(
                s =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        onError(e);
                    }
                },
                null, Timeout.Infinite, Timeout.Infinite);
        }

        public Debounce(TimeSpan delay, Func<Task> action, Action<Exception> onError)
        {
			_delay = delay;
			// The async lambda becomes an async void timer callback, so the timer does not wait
			// for the task. The try block keeps exceptions from the awaited action inside the
			// callback.
			_timer = new Timer(
                async s =>
                {
                    try
                    {
                        await action();
                    }
                    catch (Exception e)
                    {
                        onError(e);
                    }
                },
                null, Timeout.Infinite, Timeout.Infinite);
        }

        public bool Schedule()
        {
            if (_isDisposed) {return false;}
            // Re-arming replaces any pending due time: with a 300 ms delay, calls at 0 and 200 ms
            // give a single run near 500 ms.
            return _timer.Change(_delay, Timeout.InfiniteTimeSpan);
        }

        public bool Stop()
        {
            if (_isDisposed) {return false;}
            return _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Dispose()
        {
            if (_isDisposed) {return;}
            _timer.Dispose();
            // The disposed flag is set after the timer is disposed, so later calls return early; a
            // second Dispose does nothing.
            _isDisposed = true;
        }
    }

    public class Debounce<T> : IDisposable
    {
        private bool _isDisposed;
        /// <summary>
        /// Holds the last value passed to Schedule; the callback reads it when it fires, not when
        /// it is scheduled.
        /// </summary>
        private T _parameters;

        private readonly TimeSpan _delay;
        private readonly Timer _timer;

        public Debounce(TimeSpan delay, Action<T> action, Action<Exception> onError)
        {
            _delay = delay;
            _timer = new Timer(
                s =>
                {
                    try
                    {
                        action(_parameters);
                    }
                    catch (Exception e)
                    {
                        onError(e);
                    }
                },
                null, Timeout.Infinite, Timeout.Infinite);
        }

        public Debounce(TimeSpan delay, Func<T, Task> action, Action<Exception> onError)
        {
            _delay = delay;
            _timer = new Timer(
                async s =>
                {
                    try
                    {
                        await action(_parameters);
                    }
                    catch (Exception e)
                    {
                        onError(e);
                    }
                },
                null, Timeout.Infinite, Timeout.Infinite);
        }

        public bool Schedule(T parameters)
        {
            if (_isDisposed) {return false;}
            // The last argument wins: Schedule(a) then Schedule(b) within the delay runs the
            // action once, with b.
            _parameters = parameters;
            return _timer.Change(_delay, Timeout.InfiniteTimeSpan);
        }

        public bool Stop()
        {
            if (_isDisposed) {return false;}
            return _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Dispose()
        {
            if (_isDisposed) {return;}
            _timer.Dispose();
            _isDisposed = true;
        }
    }
}
