/*
 * Handles Firebase token refreshes and defines the notification channel that push notifications
 * are posted to. A refreshed token is published on the app's event aggregator for shared code to
 * send to the server. The channel id defined here is the one the messaging service builds its
 * notifications with, so the channel must be created before notifications are shown on Android 8.0
 * and later.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Iid;
using BrasaBex.Common;
using BrasaBex.Events;
using Prism.Events;
using System;

namespace BrasaBex.Droid.PushNotification
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class LCFirebaseIIDService : FirebaseInstanceIdService
    {
        // Shared with the notification builder in the messaging service, so the two ids must stay
        // the same.
        internal static readonly string CHANNEL_ID = "brasabex_notification_channel";
        internal static readonly string CHANNEL_NAME = "BrasaBex FCM Notifications";

        private static readonly string CHANNEL_DESCRIPTION = "BrasaBex Firebase Cloud Messages Channel";

        public override void OnTokenRefresh()
        {
            string refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug($"Firebase refreshed token: {refreshedToken}");

            SendRegistrationToServer(refreshedToken);
        }

        // Returns quietly if the event aggregator or the event can't be resolved, so the token is
        // lost until the next refresh. Any exception is logged rather than rethrown.
        void SendRegistrationToServer(string token)
        {
            try
            {
                IEventAggregator eventAggregator = App.Resolve<IEventAggregator>();
                if (eventAggregator == null)
                {
                    return;
                }

                OnPushTokenReceivedEvent @event = eventAggregator.GetEvent<OnPushTokenReceivedEvent>();
                if (@event == null)
                {
                    return;
                }

                @event.Publish(token);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to send FCM token to server", ex);
            }
        }

        // Notification channels only exist from Android 8.0 (API 26), so older versions return
        // without doing anything.
        internal static void CreateNotificationChannel(Context context)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID, CHANNEL_NAME, NotificationImportance.Default)
            {
                Description = CHANNEL_DESCRIPTION
            };

            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
