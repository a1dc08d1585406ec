/*
 * A configuration read through Get, with an asynchronous Save added.
 */
using System.Threading.Tasks;

namespace Lanviza.Config
{
  public interface IConfig<T>
  {
    T Get();
  }

  public interface IConfigRepository<T> : IConfig<T>
  {
    Task Save(T config);
  }
}
