/*
 * Locks the screen orientation by setting RequestedOrientation on whichever activity is current
 * when a method is called.
 */
using BrasaBex.Services;
using Plugin.CurrentActivity;

namespace BrasaBex.Droid.Services
{
    public class OrientationService: IOrientationService
    {
        public void ForceLandscape()
        {
            var currentActivity = CrossCurrentActivity.Current.Activity;
            currentActivity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
        }

        public void ForcePortrait()
        {
            var currentActivity = CrossCurrentActivity.Current.Activity;
            currentActivity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
        }
    }
}
