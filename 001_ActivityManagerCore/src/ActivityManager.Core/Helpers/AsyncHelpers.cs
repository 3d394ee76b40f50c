using System;
using System.Threading.Tasks;

namespace ActivityManager.Core.Helpers
{
    public static class AsyncHelpers
    {
        /// <summary>The task's result, or a TimeoutException when it takes longer than the timeout.</summary>
        public static async Task<T> TimeoutAfter<T>(Task<T> task, TimeSpan timeout)
        {
            if (await Task.WhenAny(task, Task.Delay(timeout)) != task)
                throw new TimeoutException();
            return await task;
        }

        /// <summary>The number, or 0 when it is not finite (a division by zero).</summary>
        public static double FiniteOrDefault(this double value) => double.IsFinite(value) ? value : 0;
    }
}
