// Stands in for BrasaBex.Droid.Services.BrowserService (Android Custom Tabs): prints the page the
// in-app browser tab would open; external links go to the system as on Android.
using System;
using BrasaBex.Droid.Platform;
using BrasaBex.Services;
using Xamarin.Forms;

namespace BrasaBex.Droid.Services
{
    public class BrowserService : IBrowserService
    {
        public void OpenUrl(string url)
        {
            // As on Android, a blank url throws ArgumentNullException to the caller.
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException(nameof(url));
            }

            DeviceOutput.Print("a browser tab opens " + url.Trim());
        }

        public void OpenExternalUrl(string url)
        {
            Device.OpenUri(new Uri(url));
        }
    }
}
