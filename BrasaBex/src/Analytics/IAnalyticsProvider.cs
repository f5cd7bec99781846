/*
 * Declares the back-end calls that AnalyticsService forwards to: screen views,
 * category/action/label events with key/value parameters, and user details.
 */
namespace BrasaBex.Analytics
{
    /// <summary>
    /// A platform analytics back end.
    /// </summary>
    public interface IAnalyticsProvider
    {
        void TrackScreen(string name, params (string key, object value)[] parameters);
        void TrackEvent(string category, string action, string label, params (string key, object value)[] parameters);
        void SetUserInformation(string firstName, string lastName, string email, string phone);
    }
}
