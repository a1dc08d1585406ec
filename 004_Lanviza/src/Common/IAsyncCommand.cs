/*
 * Commands whose work returns a Task, in a parameterless and a typed form, both built on ICommand.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace Lanviza.Common
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();

        bool CanExecute();

        void RaiseCanExecuteChanged();
    }

    public interface IAsyncCommand<T> : ICommand
    {
        Task ExecuteAsync(T parameter);

        bool CanExecute(T parameter);

        void RaiseCanExecuteChanged();
    }
}
