/*
 * Navigation route names; the video route is picked once by platform, with Android getting its own
 * page.
 */
using Xamarin.Forms;

namespace BrasaBex.Common
{
    public static class Routes
    {
        public static readonly string FullScreenVideo = Device.RuntimePlatform == Device.Android ? "AndroidFullScreenVideoPage" : "FullScreenVideoPage";

        public const string ContentListPage = "ContentListPage";
    }
}
