// Stand-in for Prism.Forms (not served here): the device calls view models make, over
// Xamarin.Forms' Device.
using System;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IDeviceService
    {
        void BeginInvokeOnMainThread(Action action);

        void OpenUri(Uri uri);
    }

    public class DeviceService : IDeviceService
    {
        public void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }

        public void OpenUri(Uri uri)
        {
#pragma warning disable CS0618 // Device.OpenUri is what the app itself calls elsewhere.
            Device.OpenUri(uri);
#pragma warning restore CS0618
        }
    }
}
