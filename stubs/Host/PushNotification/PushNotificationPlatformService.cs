// Stands in for BrasaBex.Droid.PushNotification.PushNotificationPlatformService (Firebase and the
// Android notification tray): the token comes from the Firebase stand-in, and notifications are
// dismissed from the host's tray by tag, as Android's are.
using System.Linq;
using System.Threading.Tasks;
using BrasaBex.Services;

namespace BrasaBex.Droid.PushNotification
{
    public class PushNotificationPlatformService : IPushNotificationPlatformService
    {
        public string RequestNewToken()
        {
            return FirebaseInstanceId.Token;
        }

        public Task UnregisterDevice()
        {
            return Task.Run(() =>
            {
                FirebaseInstanceId.DeleteInstanceId();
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
        /// Cancels every active notification whose tag equals id. Ids are read from the tray
        /// because the posted ids are random.
        /// </summary>
        private Task DismissNotifications(string id)
        {
            return Task.Run(() =>
            {
                var notificationManager = NotificationManager.Current;
                var notifications = notificationManager.GetActiveNotifications();
                foreach (var n in notifications.Where(n => n.Tag == id))
                {
                    notificationManager.Cancel(id, n.Id);
                }
            });
        }
    }
}
