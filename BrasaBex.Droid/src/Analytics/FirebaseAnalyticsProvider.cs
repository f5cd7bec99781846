/*
 * Sends screen views, events and user properties to Firebase Analytics. Every event carries a
 * bundle with its category, action and label, plus each caller parameter stored as a string. A
 * screen view sets the Firebase current screen and then logs a matching "UI"/"SetScreen" event
 * through the same event path.
 */
using Android.OS;
using Firebase.Analytics;
using BrasaBex.Analytics;
using Plugin.CurrentActivity;
using Xamarin.Forms;

#pragma warning disable 618

namespace BrasaBex.Droid.Analytics
{
    public class FirebaseAnalyticsProvider : IAnalyticsProvider
    {
        /// <summary>
        /// Bound to the activity that was current when the provider was built.
        /// </summary>
        private readonly FirebaseAnalytics firebaseAnalytics;

        public FirebaseAnalyticsProvider()
        {
            firebaseAnalytics = FirebaseAnalytics.GetInstance(CrossCurrentActivity.Current.Activity);
        }

        /// <summary>
        /// The screen name is passed as both the screen name and the screen class, and the same
        /// name becomes the event label.
        /// </summary>
        public void TrackScreen(string name, params (string key, object value)[] parameters)
        {
            firebaseAnalytics.SetCurrentScreen(CrossCurrentActivity.Current.Activity, name, name);
            TrackEvent("UI", "SetScreen", name, parameters);
        }

        public void TrackEvent(string category, string action, string label, params (string key, object value)[] parameters)
        {
            // The three default keys are written first, so a caller parameter named
            // "eventCategory", "eventAction" or "eventLabel" overwrites them.
            var bundle = GetDefaultBundle(category, action, label);

            AddParameters(parameters, bundle);

            // The Firebase event name comes from the category, action and label, while the bundle
            // carries the same three values separately.
            string name = EventNameHelper.CreateEventName(category, action, label);
            firebaseAnalytics.LogEvent(name, bundle);
        }

        /// <summary>
        /// Each value is stored under a fixed property name, so a later call replaces the earlier
        /// values.
        /// </summary>
        public void SetUserInformation(string firstName, string lastName, string email, string phone)
        {
            firebaseAnalytics.SetUserProperty("FirstName", firstName);
            firebaseAnalytics.SetUserProperty("LastName", lastName);
            firebaseAnalytics.SetUserProperty("Email", email);
            firebaseAnalytics.SetUserProperty("Phone", phone);
        }

        private Bundle GetDefaultBundle(string category, string action, string label)
        {
            var bundle = new Bundle();

            bundle.PutString("eventCategory", category);
            bundle.PutString("eventAction", action);
            bundle.PutString("eventLabel", label);

            return bundle;
        }

        /// <summary>
        /// A null parameter array adds nothing, and a null value is stored as a null string rather
        /// than skipped.
        /// </summary>
        private void AddParameters((string key, object value)[] parameters, Bundle bundle)
        {
            if (parameters != null)
            {
                foreach (var (key, value) in parameters)
                {
                    bundle?.PutString(key, value?.ToString());
                }
            }
        }
    }
}
