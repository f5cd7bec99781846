/*
 * Opens links in the app through a Chrome Custom Tab with a white toolbar and the page title. If
 * that fails, the error is logged and a plain view intent is started. When no app can handle that
 * intent, Xamarin.Forms is asked to open the URI.
 */
using Android.Content;
using Android.Graphics;
using Android.Net;
using AndroidX.Browser.CustomTabs;
using BrasaBex.Common;
using BrasaBex.Services;
using Plugin.CurrentActivity;
using System;
using Xamarin.Forms;
using Application = Android.App.Application;
using Uri = System.Uri;

namespace BrasaBex.Droid.Services
{
    public class BrowserService: IBrowserService
    {
        /// <summary>
        /// CreateUri is called outside the try, so a null or blank URL throws ArgumentNullException
        /// to the caller instead of reaching the fallback.
        /// </summary>
        public void OpenUrl(string url)
        {
            var uri = CreateUri(url);

            try
            {
                var builder = new CustomTabsIntent.Builder();
                builder.SetShowTitle(true);
                builder.SetToolbarColor((int)Android.Graphics.Color.White);

                var customTabsIntent = builder.Build();
                var currentActivity = CrossCurrentActivity.Current.Activity;
                customTabsIntent.LaunchUrl(currentActivity, uri);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                OpenActionViewIntentForUri(uri);
            }
        }

        public void OpenExternalUrl(string url)
        {
            // Skips Custom Tabs and hands the link to Xamarin.Forms. An invalid URL throws
            // UriFormatException from the System.Uri constructor.
            Device.OpenUri(new Uri(url));
        }

        private Android.Net.Uri CreateUri(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException(nameof(url));
            }

            // The URL is trimmed before parsing, so surrounding spaces from copied text don't end
            // up in the URI.
            return Android.Net.Uri.Parse(url.Trim());
        }
        
        private void OpenActionViewIntentForUri(Android.Net.Uri uri)
        {
            try
            {
                var context = Application.Context;
                var intent = new Intent(Intent.ActionView, uri);
                // NewTask is needed because the intent is started from the application context,
                // not from an activity.
                intent.AddFlags(ActivityFlags.NewTask);

                var pm = context.PackageManager;
                // Checking first avoids starting an intent that no installed app can handle.
                if (intent.ResolveActivity(pm) != null)
                {
                    context.StartActivity(intent);
                }
                else
                {
                    Device.OpenUri(new Uri(uri.ToString()));
                }
            }
            catch (ActivityNotFoundException e)
            {
                throw new Exception($"Could not find activity to handle {uri}", e);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException($"Can't find Activity to open uri {uri}", e);
            }
        }
    }
}
