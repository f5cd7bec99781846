/*
 * Connects the shared push notification service to Firebase instance ids and the Android
 * notification manager. The token is read synchronously, and deleting the instance id runs on a
 * pool thread. Both dismiss calls go through DismissNotifications, which cancels active
 * notifications by tag; "chat" covers every chat notification.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Service.Notification;
using Firebase.Iid;
using BrasaBex.Services;
using Plugin.CurrentActivity;

namespace BrasaBex.Droid.PushNotification
{
    public class PushNotificationPlatformService : IPushNotificationPlatformService
    {
        public string RequestNewToken()
        {
            return FirebaseInstanceId.Instance.Token;
        }

        public Task UnregisterDevice()
        {
            return Task.Run(() =>
            {
                // Run through Task.Run so the caller's thread does not wait for the deletion to
                // finish.
                FirebaseInstanceId.Instance.DeleteInstanceId();
            });
        }

        public async Task DismissPushNotification(string id)
        {
            await DismissNotifications(id);
        }

        public async Task DismissAllChatNotifications()
        {
            await DismissNotifications("chat");
        }

        /// <summary>
        /// Cancels every active notification whose tag equals id. Ids are read from the status bar
        /// because the posted ids are random.
        /// </summary>
        private Task DismissNotifications(string id)
        {
            return Task.Run(() =>
            {
                var context = CrossCurrentActivity.Current.AppContext;
                var notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
                StatusBarNotification[] notifications = notificationManager.GetActiveNotifications();
                if(notifications.Any())
                {
                    var notificationsWithTag = notifications.Where(n =>
                    {
                        return n.Tag == id;
                    });

                    foreach(var n in notificationsWithTag)
                    {
                        // Cancel needs the tag and the id together. For example, tag "chat" with
                        // active ids 12 and 847 cancels both and leaves other tags alone.
                        notificationManager.Cancel(id, n.Id);
                    }
                }
            });
        }
    }
}
