/*
 * Hands the action to Xamarin.Essentials' MainThread so that it runs on the UI thread.
 */
using System;
using Xamarin.Essentials;

namespace BrasaBex.Services
{
    public class XamarinEssentialsWrapper : IXamarinEssentialsWrapper
    {
        public void BeginInvokeOnMainThread(Action action)
        {
            MainThread.BeginInvokeOnMainThread(action);
        }
    }
}
