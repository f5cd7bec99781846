// Stands in for Android's notification tray and its NotificationManager (NotificationManagerCompat
// when posting): the app's notifications, each with its tag, id, title, text and the extras of the
// intent a tap on it starts. The screen lists them; a tap takes one away (auto-cancel).
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BrasaBex.Droid.Platform;

namespace BrasaBex.Droid.PushNotification
{
    public class StatusBarNotification
    {
        public string Tag { get; set; }

        public int Id { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public IDictionary<string, string> Extras { get; set; }
    }

    public class NotificationManager
    {
        private const string NotificationId = "notificationId";
        private const string DeepLink = "deepLink";

        private readonly object gate = new object();
        private readonly List<StatusBarNotification> notifications = new List<StatusBarNotification>();

        public static NotificationManager Current { get; set; }

        /// <summary>
        /// Posts a notification; one with the same tag and id is replaced. Nothing shows while the
        /// app's notifications are turned off.
        /// </summary>
        public void Notify(string tag, int id, StatusBarNotification notification)
        {
            if (!DeviceState.Current.NotificationsEnabled)
            {
                return;
            }

            notification.Tag = tag;
            notification.Id = id;
            lock (gate)
            {
                notifications.RemoveAll(n => n.Tag == tag && n.Id == id);
                notifications.Add(notification);
            }
        }

        public StatusBarNotification[] GetActiveNotifications()
        {
            lock (gate)
            {
                return notifications.ToArray();
            }
        }

        public void Cancel(string tag, int id)
        {
            lock (gate)
            {
                notifications.RemoveAll(n => n.Tag == tag && n.Id == id);
            }
        }

        /// <summary>
        /// The user taps the newest notification in the tray with this id and deep link and gets
        /// the extras of its intent; with none there, it is one tapped as it came (a new one).
        /// </summary>
        public IDictionary<string, string> Tap(string notificationId, string deepLink)
        {
            lock (gate)
            {
                var tapped = notifications.LastOrDefault(n => Extra(n, NotificationId) == (notificationId ?? string.Empty) && Extra(n, DeepLink) == deepLink);
                if (tapped != null)
                {
                    notifications.Remove(tapped);
                    return tapped.Extras;
                }
            }

            var extras = new Dictionary<string, string> { { DeepLink, deepLink } };
            if (!string.IsNullOrEmpty(notificationId))
            {
                extras[NotificationId] = notificationId;
            }

            return extras;
        }

        /// <summary>
        /// The tray, newest first, one line a notification with the "push" that taps it.
        /// </summary>
        public override string ToString()
        {
            var text = new StringBuilder();
            foreach (var n in GetActiveNotifications().Reverse())
            {
                var tap = (Extra(n, NotificationId) + " " + Extra(n, DeepLink)).Trim();
                text.AppendLine("tray: " + n.Title + (string.IsNullOrEmpty(n.Text) ? string.Empty : " — " + n.Text) + " (push " + tap + ")");
            }

            return text.ToString();
        }

        private static string Extra(StatusBarNotification notification, string key)
        {
            return notification.Extras.TryGetValue(key, out var value) ? value : string.Empty;
        }
    }
}
