// Stand-in for Prism.Forms (not served here): the outcome of a navigation; a failed navigation
// reports its exception here instead of throwing.
using System;

namespace Prism.Navigation
{
    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public NavigationResult(bool success, Exception exception = null)
        {
            Success = success;
            Exception = exception;
        }

        public bool Success { get; }

        public Exception Exception { get; }
    }
}
