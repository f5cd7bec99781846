// Stands in for Xamarin.Essentials' MainThread (the Xamarin.Essentials package) on the host: the
// main thread is the Xamarin.Forms UI thread the host runs.
using System;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        }
    }
}
