/*
 * Something started and stopped asynchronously, with IsStarted telling which.
 */
using System.Threading.Tasks;

namespace Lanviza.Interfaces
{
    public interface IStartable
    {
        bool IsStarted { get; }

        Task Start();

        Task Stop();
    }
}
