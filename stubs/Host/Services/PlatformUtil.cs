// Stands in for BrasaBex.Droid.Services.PlatformUtil (Play Store links through Android intents):
// the same store addresses for the app's package; opening the store page is printed.
using BrasaBex.Droid.Platform;

namespace BrasaBex.Droid.Services
{
    public static class PlatformUtil
    {
        private const string MarketSystemUrl = "market://details";
        private const string PlaystoreUrl = "http://play.google.com/store/apps/details";

        public static void OpenStorePage()
        {
            DeviceOutput.Print("the Play Store opens " + MarketSystemUrl + "?id=" + DeviceEnvironment.GetApplicationID());
        }

        public static string PlayStoreUri()
        {
            return $"{PlaystoreUrl}?id={DeviceEnvironment.GetApplicationID()}";
        }
    }
}
