using System;
using System.Threading.Tasks;

namespace ActivityManager.Core.InternalServices.Caching
{
  public interface IInMemoryCache<t>
  {
        Task<t> Get(string key);
        Task<t> GetOrAdd(string key, Func<string, Task<t>> addFactory);
        Task<t> Add(string key, Func<string, Task<t>> addFactory);
        void Reset();
  }
}
