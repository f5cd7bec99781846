/*
 * Awaits a task without making the caller wait; any exception is caught and logged through
 * Log.Error rather than thrown.
 */
using System.Threading.Tasks;
using BrasaBex.Common;

namespace BrasaBex.Extensions
{
    public static class TaskExtensions
    {
        public static async void FireAndForgetSafeAsync(this Task task)
        {
            try
            {
                await task;
            }
            catch (System.Exception e)
            {
                Log.Error(e);
            }
        }
    }
}
