/*
 * Wraps an asynchronous delegate as a WPF ICommand, in a parameterless and a typed variant that
 * behave the same way. Each instance stores the name and target pair returned by
 * GetMethodAndTarget for its delegate. The target is held only through a weak reference, and the
 * pair is reported to the shared static Executing hook just before each run. A busy flag makes
 * CanExecute false while a run is in progress. When the run ends, the command asks WPF's
 * CommandManager to requery, so bound controls re-enable.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Input;
using Lanviza.Common.Extensions;
using Lanviza.Common.Utils;

namespace Lanviza.Common
{
    public class AsyncCommand : IAsyncCommand
    {
        private bool _isExecuting;
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private readonly Action<Exception> _errorHandler;
        private readonly string _methodName;
        /// <summary>
        /// Held weakly so that recording the target for the hook does not keep it alive; Target can
        /// read null once the target has been collected.
        /// </summary>
        private readonly WeakReference _containingObject;

        /// <summary>
        /// Shared hook raised by both this class and AsyncCommand&lt;T&gt; before every run, so one
        /// subscriber sees all asynchronous commands. Because it is a public field, a plain
        /// assignment replaces any earlier subscribers.
        /// </summary>
        public static Action<(string MethodName, object ContainingObject)> Executing;

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute = null, Action<Exception> errorHandler = null)
        {
            _execute = execute;
            _canExecute = canExecute;
            _errorHandler = errorHandler;

            (string methodName, object target) = execute.GetMethodAndTarget();
            _methodName = methodName;
            _containingObject = new(target);
        }

        /// <summary>
        /// Subscriptions go to WPF's global RequerySuggested event, so this command is re-evaluated
        /// whenever any code invalidates requery, not only when this instance does.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        [SuppressMessage("Usage", "MA0038:Make this lambda a static lambda")]
        public bool CanExecute()
        {
            try
            {
                // Returns false while a run is in flight, which blocks re-entry; a null predicate
                // means the command is allowed whenever it is idle. An exception from the
                // predicate goes to the error handler and disables the command instead of
                // propagating.
                return !_isExecuting && (_canExecute?.Invoke() ?? true);
            }
            catch (Exception e)
            {
                _errorHandler?.Invoke(e);
                return false;
            }
        }

        public async Task ExecuteAsync()
        {
            // When the command cannot run, nothing executes, but the requery below is still
            // raised.
            if (CanExecute())
            {
                try
                {
                    // The flag is set before the hook and the delegate run, and the finally clears
                    // it even if either throws, so a failed run does not leave the command
                    // disabled.
                    _isExecuting = true;
                    Executing?.Invoke((_methodName, _containingObject.Target));
                    await _execute();
                }
                finally
                {
                    _isExecuting = false;
                }
            }

            RaiseCanExecuteChanged();
        }

        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }

        void ICommand.Execute(object parameter)
        {
            // ExecuteAsync runs synchronously on the calling thread up to its first incomplete
            // await. The returned task is then passed to SafeRunAndForget together with
            // _errorHandler rather than awaited.
            TaskUtils.SafeRunAndForget(ExecuteAsync(), _errorHandler);
        }
    }

    public class AsyncCommand<T> : IAsyncCommand<T>
    {
        private bool _isExecuting;
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;
        private readonly Action<Exception> _errorHandler;
        private readonly string _methodName;
        private readonly WeakReference _containingObject;

        public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, Action<Exception> errorHandler = null)
        {
            _execute = execute;
            _canExecute = canExecute;
            _errorHandler = errorHandler;

            (string methodName, object target) = execute.GetMethodAndTarget();
            _methodName = methodName;
            _containingObject = new(target);
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        [SuppressMessage("Usage", "MA0038:Make this lambda a static lambda")]
        public bool CanExecute(T parameter)
        {
            try
            {
                return !_isExecuting && (_canExecute?.Invoke(parameter) ?? true);
            }
            catch (Exception e)
            {
                _errorHandler?.Invoke(e);
                return false;
            }
        }

        public async Task ExecuteAsync(T parameter)
        {
            if (CanExecute(parameter))
            {
                try
                {
                    _isExecuting = true;
                    // Raises the hook declared on the non-generic AsyncCommand, so generic and
                    // non-generic commands share one subscriber list.
                    AsyncCommand.Executing?.Invoke((_methodName, _containingObject.Target));
                    await _execute(parameter);
                }
                finally
                {
                    _isExecuting = false;
                }
            }

            RaiseCanExecuteChanged();
        }

        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        bool ICommand.CanExecute(object parameter)
        {
            // Guards the cast below: a null parameter is accepted only when T can hold null. For T
            // = int, default(T) == null is false, so null returns false instead of failing on the
            // unboxing cast. For T = string, null reaches the predicate.
            return (parameter != null || default(T) == null) && CanExecute((T)parameter);
        }

        void ICommand.Execute(object parameter)
        {
            // This path casts without the null check, so for a value-type T a null parameter
            // throws here, before any task starts.
            TaskUtils.SafeRunAndForget(ExecuteAsync((T)parameter), _errorHandler);
        }
    }
}
