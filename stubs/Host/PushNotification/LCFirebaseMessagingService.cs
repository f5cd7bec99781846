// Stands in for BrasaBex.Droid.PushNotification.LCFirebaseMessagingService (Firebase Cloud
// Messaging's service): a data message that arrives becomes a notification in the tray, tagged
// with its notificationId (else "chat"), and the app hears PushNotificationPublishedEvent. The host
// fetches no picture for a mediaUrl: the notification stays plain text.
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaBex.Common;
using BrasaBex.Events;
using Prism.Events;

namespace BrasaBex.Droid.PushNotification
{
    public class LCFirebaseMessagingService
    {
        private const string Title = "title";
        private const string Body = "body";
        private const string NotificationId = "notificationId";

        public void OnMessageReceived(IDictionary<string, string> data)
        {
            try
            {
                data.TryGetValue(Title, out string title);
                // A missing or empty title falls back to the app name. A missing body becomes an
                // empty string.
                if (string.IsNullOrEmpty(title))
                {
                    title = "BrasaBex";
                }

                if (!data.TryGetValue(Body, out string body))
                {
                    body = string.Empty;
                }

                Log.Debug($"Notification received: {title} - {body}");

                SendNotification(title, body, data);
            }
            catch (Exception ex)
            {
                Log.Debug(ex.Message);
            }
        }

        private void SendNotification(string title, string messageBody, IDictionary<string, string> data)
        {
            // Every payload key except title and body becomes an intent extra.
            var extras = data.Where(pair => pair.Key != Title && pair.Key != Body)
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            // The random code, from 0 to 999, is the notification id. Two notifications that draw
            // the same number with the same tag replace each other.
            var random = new Random();
            var requestCode = random.Next(1000);

            // Tag plus id identify the notification. Dismissal code cancels by this tag.
            string notificationId = data.ContainsKey(NotificationId) ? data[NotificationId] : "chat";
            NotificationManager.Current.Notify(notificationId, requestCode, new StatusBarNotification
            {
                Title = title,
                Text = messageBody,
                Extras = extras
            });

            App.Resolve<IEventAggregator>()?.GetEvent<PushNotificationPublishedEvent>()?.Publish();
        }
    }
}
