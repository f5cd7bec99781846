/*
 * Gives Android-specific device values: the Play Store link for the app, and safe-area insets of
 * zero.
 */
using System;
using BrasaBex.Services;
using Xamarin.Forms;

namespace BrasaBex.Droid.Services
{
    public class DeviceService: IDeviceService
    {
        public Uri AppStoreLink => new Uri(PlatformUtil.PlayStoreUri());

        /// <summary>
        /// Always zero insets, so layouts add no safe-area padding on Android.
        /// </summary>
        public Thickness GetSafeAreaInsets() => new Thickness();
    }
}
