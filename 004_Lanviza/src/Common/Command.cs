/*
 * Extends MvvmLight's RelayCommand and RelayCommand<T> so that each Execute call first reports the
 * delegate's method name and target to the static Command.Executing hook, then defers to the base
 * class. The constructors pass keepTargetAlive and the optional predicate straight to the base and
 * keep the target only through a weak reference. Both variants raise the same hook, which is
 * separate from AsyncCommand.Executing.
 */
using System;
using GalaSoft.MvvmLight.CommandWpf;
using Lanviza.Common.Extensions;

namespace Lanviza.Common
{
    public class Command : RelayCommand
    {
        private readonly string _methodName;
        /// <summary>
        /// Weak so the recorded target does not outlive its owner; Target reads null once it has
        /// been collected.
        /// </summary>
        private readonly WeakReference _containingObject;

        public static Action<(string MethodName, object ContainingObject)> Executing;

        public Command(Action execute, bool keepTargetAlive = false) : base(execute, keepTargetAlive)
        {
            (string methodName, object target) = execute.GetMethodAndTarget();
            _methodName = methodName;
            _containingObject = new(target);
        }

        public Command(Action execute, Func<bool> canExecute, bool keepTargetAlive = false) : base(execute, canExecute, keepTargetAlive)
        {
            (string methodName, object target) = execute.GetMethodAndTarget();
            _methodName = methodName;
            _containingObject = new(target);
        }

        public override void Execute(object parameter)
        {
            // The hook fires before base.Execute, so subscribers are notified before the action
            // starts, even if the action then throws.
            Executing?.Invoke((_methodName, _containingObject.Target));
            base.Execute(parameter);
        }
    }

    public class Command<T> : RelayCommand<T>
    {
        private readonly string _methodName;
        private readonly WeakReference _containingObject;

        public Command(Action<T> execute, bool keepTargetAlive = false) : base(execute, keepTargetAlive)
        {
            (string methodName, object target) = execute.GetMethodAndTarget();
            _methodName = methodName;
            _containingObject = new(target);
        }

        public Command(Action<T> execute, Func<T, bool> canExecute, bool keepTargetAlive = false) : base(execute, canExecute, keepTargetAlive)
        {
            (string methodName, object target) = execute.GetMethodAndTarget();
            _methodName = methodName;
            _containingObject = new(target);
        }

        public override void Execute(object parameter)
        {
            // Uses the non-generic class's hook, so typed and untyped commands share one
            // subscriber list.
            Command.Executing?.Invoke((_methodName, _containingObject.Target));
            base.Execute(parameter);
        }
    }
}
