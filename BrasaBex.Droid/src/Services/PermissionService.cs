/*
 * Reports and requests location and notification permissions on Android. Location counts as
 * granted only when fine location has been given. Asking for it works by calling the geolocator,
 * which can show the system prompt. Notification state comes from NotificationManagerCompat, and a
 * forced request opens the app's notification settings.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using BrasaBex.Common;
using BrasaBex.Models;
using BrasaBex.Services;
using Plugin.CurrentActivity;
using Plugin.Geolocator;
using System.Threading.Tasks;
using Application = Android.App.Application;

namespace BrasaBex.Droid.Services
{
    public class PermissionService : IPermissionService
    {
        public PermissionStatus GetLocationPermissionStatus()
        {
            var currentActivity = CrossCurrentActivity.Current.Activity;
            // Only fine location is checked, so granting just coarse location still returns
            // Denied.
            var status = ContextCompat.CheckSelfPermission(currentActivity, Manifest.Permission.AccessFineLocation);
            if(status != Permission.Granted)
            {
                return PermissionStatus.Denied;
            }

            return PermissionStatus.Granted;
        }

        public async Task<PermissionStatus> RequestLocationPermissionAsync()
        {
            try
            {
                // The location itself is thrown away. This call is used for the permission prompt
                // it can show, and a GeolocationException, such as after a refusal, is ignored so
                // the status can still be read.
                await CrossGeolocator.Current.GetLastKnownLocationAsync();
            }
            catch(Plugin.Geolocator.Abstractions.GeolocationException)
            {
            }
            return GetLocationPermissionStatus();
        }

        public async Task<PermissionStatus> RequestNotificationPermission(bool forceHardAsk)
        {
            var permit = await NotificationsPermissionEnabled();

            // When notifications are off and forceHardAsk is false, this still returns Granted.
            // When forced, it opens the settings screen and returns Undetermined.
            if(!permit && forceHardAsk)
            {
                OpenNotificationsSettings();
                return PermissionStatus.Undetermined;
            }

            return PermissionStatus.Granted;
        }

        public async Task<PermissionStatus> GetNotificationPermissionStatus()
        {
            var isEnabled = await NotificationsPermissionEnabled();
            // A disabled state is reported as Undetermined, never Denied.
            return isEnabled ? PermissionStatus.Granted : PermissionStatus.Undetermined;
        }

        /// <summary>
        /// Synchronous check wrapped in a finished Task so it fits the async interface.
        /// </summary>
        public Task<bool> NotificationsPermissionEnabled()
        {
            var currentActivity = CrossCurrentActivity.Current.Activity;
            var permit = NotificationManagerCompat.From(currentActivity).AreNotificationsEnabled();
            return Task.FromResult(permit);
        }

        private void OpenNotificationsSettings()
        {
            // The app notification settings action needs Android 8.0 (API 26). On older versions
            // nothing opens, but the caller still returns Undetermined.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var activity = CrossCurrentActivity.Current.Activity;
            var settingsIntent = new Intent(Settings.ActionAppNotificationSettings)
                .AddFlags(ActivityFlags.NewTask)
                .PutExtra(Settings.ExtraAppPackage, activity.PackageName);
            activity.StartActivity(settingsIntent);
        }
    }
}
