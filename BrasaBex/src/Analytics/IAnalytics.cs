/*
 * Declares the analytics calls the app makes: screen views, button presses, push opens, user
 * details and answers to the location and notification permission prompts.
 */
namespace BrasaBex.Analytics
{
    public interface IAnalytics
    {
        void TrackScreen(string name, params (string, object)[] parameters);
        void TrackButtonPress(string name, params (string, object)[] parameters);
        void TrackPushOpened(string deeplink);
        void SetUserInformation(string firstName, string lastName, string email, string phone);
        void TrackLocationPermissionHardAskAnswered(bool granted);
        void TrackNotificationPermissionHardAskAnswered(bool granted);
    }
}
