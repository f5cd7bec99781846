using System;
using Xamarin.Forms;

namespace BrasaBex.Services
{
    /// <summary>
    /// Platform details of the device the app runs on.
    /// </summary>
    public interface IDeviceService
    {
        Uri AppStoreLink { get; }
        Thickness GetSafeAreaInsets();
    }
}
