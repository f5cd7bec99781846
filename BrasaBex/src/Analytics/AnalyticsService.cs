/*
 * Forwards the app's analytics calls to one provider resolved by name from the Prism container,
 * and turns button presses, push opens and permission answers into category/action/label events.
 */
using Prism.Ioc;

namespace BrasaBex.Analytics
{
    /// <summary>
    /// Sends the app's screens and events to the provider registered as "FirebaseAnalyticsProvider".
    /// </summary>
    public class AnalyticsService : IAnalytics
    {
        private readonly IAnalyticsProvider provider;

        public AnalyticsService(IContainerProvider container)
        {
            // Resolved once at construction and kept for every later call.
            provider = container.Resolve<IAnalyticsProvider>("FirebaseAnalyticsProvider");
        }

        public void TrackScreen(string name, params (string, object)[] parameters)
        {
            provider.TrackScreen(name, parameters);
        }

        public void TrackButtonPress(string name, params (string, object)[] parameters)
        {
            // A button press becomes category UI and action ButtonPress, with the button name as
            // the label and the parameters passed on.
            provider.TrackEvent("UI", "ButtonPress", name, parameters);
        }

        public void TrackPushOpened(string deeplink)
        {
            // The deep link itself is the label, and no parameters are sent.
            provider.TrackEvent("Push", "Opened", deeplink);
        }

        public void SetUserInformation(string firstName, string lastName, string email, string phone)
        {
            provider.SetUserInformation(firstName, lastName, email, phone);
        }

        public void TrackLocationPermissionHardAskAnswered(bool granted)
        {
            // The answer is the label, either Granted or Denied.
            provider.TrackEvent("Permission", "LocationHardAsk", granted ? "Granted" : "Denied");
        }

        public void TrackNotificationPermissionHardAskAnswered(bool granted)
        {
            provider.TrackEvent("Permission", "NotificationHardAsk", granted ? "Granted" : "Denied");
        }
    }
}
