/*
 * Opens or links to this app's store listing, building both addresses from the application
 * context's package name. OpenStorePage launches the market scheme and falls back to the web
 * listing from PlayStoreUri, which DeviceService also exposes as the store link.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Plugin.CurrentActivity;

namespace BrasaBex.Droid.Services
{
    public static class PlatformUtil
    {
        private const string MarketSystemUrl = "market://details";
        private const string PlaystoreUrl = "http://play.google.com/store/apps/details";

        /// <summary>
        /// Tries the market scheme first. If no store app handles it, the web store page opens
        /// instead.
        /// </summary>
        public static void OpenStorePage()
        {
            var context = CrossCurrentActivity.Current.AppContext;
            var uri = Uri.Parse(MarketSystemUrl + "?id=" + context.PackageName);
            var marketIntent = new Intent(Intent.ActionView, uri);
            // NewTask is required because the activity is started from the application context
            // rather than from an activity.
            marketIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.NoHistory | ActivityFlags.ClearWhenTaskReset | ActivityFlags.MultipleTask);

            try
            {
                context.StartActivity(marketIntent);
            }
            catch (ActivityNotFoundException)
            {
                // The fallback also starts from the application context, so it needs NewTask too.
                context.StartActivity(new Intent(Intent.ActionView, Uri.Parse(PlayStoreUri())).AddFlags(ActivityFlags.NewTask));
            }
        }
        
        public static string PlayStoreUri()
        {
            var context = CrossCurrentActivity.Current.AppContext;
            return $"{PlaystoreUrl}?id={context.PackageName}";
        }
    }
}
