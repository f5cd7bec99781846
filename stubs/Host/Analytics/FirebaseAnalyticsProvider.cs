// Stands in for BrasaBex.Droid.Analytics.FirebaseAnalyticsProvider (Firebase Analytics): builds
// the same events and, when BRASABEX_HOST_ANALYTICS is 1, writes them to standard error instead
// of sending them.
using System;
using System.Linq;
using BrasaBex.Analytics;

namespace BrasaBex.Droid.Analytics
{
    public class FirebaseAnalyticsProvider : IAnalyticsProvider
    {
        public void TrackScreen(string name, params (string key, object value)[] parameters)
        {
            TrackEvent("UI", "SetScreen", name, parameters);
        }

        public void TrackEvent(string category, string action, string label, params (string key, object value)[] parameters)
        {
            string name = EventNameHelper.CreateEventName(category, action, label);
            // Firebase Analytics drops any event whose name breaks its naming rules, but this stub
            // writes every name and parameter just as it receives them.
            Write(name + " eventCategory=" + category + " eventAction=" + action + " eventLabel=" + label
                + string.Concat((parameters ?? new (string, object)[0]).Select(p => " " + p.key + "=" + p.value)));
        }

        public void SetUserInformation(string firstName, string lastName, string email, string phone)
        {
            Write($"user FirstName={firstName} LastName={lastName} Email={email} Phone={phone}");
        }

        private static void Write(string line)
        {
            if (System.Environment.GetEnvironmentVariable("BRASABEX_HOST_ANALYTICS") == "1")
            {
                Console.Error.WriteLine("analytics: " + line);
            }
        }
    }
}
