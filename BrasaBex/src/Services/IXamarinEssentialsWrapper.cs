using System;

namespace BrasaBex.Services
{
    /// <summary>
    /// Lets view models reach the main thread through a service that tests can replace.
    /// </summary>
    public interface IXamarinEssentialsWrapper
    {
        void BeginInvokeOnMainThread(Action action);
    }
}
