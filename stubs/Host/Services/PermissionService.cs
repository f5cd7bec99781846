// Stands in for BrasaBex.Droid.Services.PermissionService (Android runtime permissions and the
// app's notification setting): a location request shows Android's permission prompt, which the
// user answers; turned-off notifications with a forced ask open the app's notification settings,
// shown as a prompt too. Answers are kept as the device keeps them.
using System.Threading.Tasks;
using BrasaBex.Droid.Platform;
using BrasaBex.Models;
using BrasaBex.Services;

namespace BrasaBex.Droid.Services
{
    public class PermissionService : IPermissionService
    {
        private const string Allow = "Allow";
        private const string Deny = "Deny";

        public PermissionStatus GetLocationPermissionStatus()
        {
            return DeviceState.Current.LocationPermissionGranted ? PermissionStatus.Granted : PermissionStatus.Denied;
        }

        public async Task<PermissionStatus> RequestLocationPermissionAsync()
        {
            // Android asks only while the permission is not granted.
            if (!DeviceState.Current.LocationPermissionGranted)
            {
                var answer = await Dialogs.Current.ShowSystemPrompt(
                    null, "Allow BrasaBex to access this device's location?", Deny, Allow);
                DeviceState.Update(state => state.LocationPermissionGranted = answer == Allow);
            }

            return GetLocationPermissionStatus();
        }

        public async Task<PermissionStatus> RequestNotificationPermission(bool forceHardAsk)
        {
            var permit = await NotificationsPermissionEnabled();

            if (!permit && forceHardAsk)
            {
                OpenNotificationsSettings();
                return PermissionStatus.Undetermined;
            }

            return PermissionStatus.Granted;
        }

        public async Task<PermissionStatus> GetNotificationPermissionStatus()
        {
            var isEnabled = await NotificationsPermissionEnabled();
            return isEnabled ? PermissionStatus.Granted : PermissionStatus.Undetermined;
        }

        public Task<bool> NotificationsPermissionEnabled()
        {
            return Task.FromResult(DeviceState.Current.NotificationsEnabled);
        }

        /// <summary>
        /// The app's notification settings screen; the app does not wait for it.
        /// </summary>
        private void OpenNotificationsSettings()
        {
            const string on = "On";
            const string off = "Off";
            Dialogs.Current.ShowSystemPrompt("App notifications", "Show notifications from BrasaBex?", off, on)
                .ContinueWith(answer => DeviceState.Update(state => state.NotificationsEnabled = answer.Result == on));
        }
    }
}
