/*
 * Declares an asynchronous, string-keyed cache of T whose values are built by the supplied
 * factories.
 */
using System;
using System.Threading.Tasks;

namespace ActivityManager.Core.InternalServices.Caching
{
  public interface IInMemoryCache<T>
  {
        Task<T> Get(string key);
        Task<T> GetOrAdd(string key, Func<string, Task<T>> addFactory);
        Task<T> Add(string key, Func<string, Task<T>> addFactory);
        void Reset();
  }
}
