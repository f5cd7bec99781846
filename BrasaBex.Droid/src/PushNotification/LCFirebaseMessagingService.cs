/*
 * Turns incoming Firebase data messages into local Android notifications. The title, body and
 * optional image URL are read from the data payload. Tapping the notification opens the main
 * activity with the remaining payload entries as extras. An image is downloaded and shown large
 * before the notification is posted. After posting, a PushNotificationPublishedEvent is published
 * on the app's event aggregator.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.App;
using Firebase.Messaging;
using Java.IO;
using Java.Net;
using BrasaBex.Events;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Console = System.Console;
using NotificationCompat = AndroidX.Core.App.NotificationCompat;
using NotificationManagerCompat = AndroidX.Core.App.NotificationManagerCompat;

namespace BrasaBex.Droid.PushNotification
{
    [Service(Exported = false)]
    [IntentFilter(new[] {"com.google.firebase.MESSAGING_EVENT"})]
    public class LCFirebaseMessagingService : FirebaseMessagingService
    {
        private const string Title = "title";
        private const string Body = "body";
        private const string MediaUrl = "mediaUrl";
        private const string NotificationId = "notificationId";

        // This is async void, so the try/catch here is the only handler for failures in building
        // or posting the notification, including a failed image download.
        public override async void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                var data = message.Data;

                data.TryGetValue(Title, out string title);
                // A missing or empty title falls back to the app name, but only a missing body
                // becomes empty.
                if (string.IsNullOrEmpty(title))
                {
                    title = "BrasaBex";
                }

                if (!data.TryGetValue(Body, out string body))
                {
                    body = string.Empty;
                }

                Console.WriteLine($"Notification received: {title} - {body}");

                await SendNotification(title, body, data);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private async Task SendNotification(string title, string messageBody, IDictionary<string, string> data)
        {
            // ClearTop brings back an existing MainActivity instead of stacking a new one on top
            // of it.
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);

            // Every payload entry except title and body, such as mediaUrl and notificationId, is
            // passed to the activity as a string extra.
            foreach (var key in data.Keys.Where(key => key != Title && key != Body))
            {
                intent.PutExtra(key, data[key]);
            }

            var random = new Random();
            // A value from 0 to 999 is used both as the PendingIntent request code and as the
            // notification id. Two notifications with the same tag and the same number replace
            // each other.
            var requestCode = random.Next(1000);
            var pendingIntent = PendingIntent.GetActivity(
                this,
                requestCode,
                intent,
                PendingIntentFlags.OneShot);

            var notificationBuilder = new NotificationCompat.Builder(this, LCFirebaseIIDService.CHANNEL_ID)
                .SetSmallIcon(Resource.Drawable.ic_stat_name)
                .SetContentTitle(title)
                .SetContentText(messageBody)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            // This runs before Notify, so a slow image download delays the notification, and an
            // exception thrown here means nothing is posted.
            await SetLargeImage(data, notificationBuilder);

            // Used as the notification tag, so tag "chat" plus the random id identifies the posted
            // notification.
            string notificationId = data.ContainsKey(NotificationId) ? data[NotificationId] : "chat";
            var notificationManager = NotificationManagerCompat.From(this);
            notificationManager.Notify(notificationId, requestCode, notificationBuilder.Build());

            App.Resolve<IEventAggregator>()?.GetEvent<PushNotificationPublishedEvent>()?.Publish();
        }

        private async Task SetLargeImage(IDictionary<string, string> data, NotificationCompat.Builder notificationBuilder)
        {
            // Only a non-blank mediaUrl that doesn't end in .mp4 or .avi, in any letter case, is
            // fetched. For example "clip.MP4" is skipped and the notification is shown without an
            // image.
            if (data.TryGetValue(MediaUrl, out string mediaBundleUrl) &&
                !string.IsNullOrWhiteSpace(mediaBundleUrl) &&
                !(mediaBundleUrl.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) ||
                  mediaBundleUrl.EndsWith(".avi", StringComparison.OrdinalIgnoreCase)))
            {
                var bitmap = await GetBitmapFromUrlAsync(mediaBundleUrl);
                if (bitmap != null)
                {
                    var style = new NotificationCompat.BigPictureStyle().BigPicture(bitmap);
                    notificationBuilder.SetStyle(style);
                }
            }
        }

        // Only Java IO exceptions give null here. Other exceptions propagate up to
        // OnMessageReceived, where the whole notification is dropped.
        private async Task<Bitmap> GetBitmapFromUrlAsync(string source)
        {
            try
            {
                var url = new URL(source);
                var connection = url.OpenConnection();
                connection.DoInput = true;
                connection.Connect();
                using var stream = connection.InputStream;
                return await BitmapFactory.DecodeStreamAsync(stream);
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }
    }
}
