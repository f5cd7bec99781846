// Stands in for BrasaBex.Droid.PushNotification.PushNotificationPlatformService (Firebase and the
// Android notification tray): the token comes from the Firebase stand-in. The host posts no
// notifications to a tray (a "push" command is a notification already tapped, which Android
// removes), so there is never one left to dismiss.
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

        public Task DismissPushNotification(string id)
        {
            return Task.CompletedTask;
        }

        public Task DismissAllChatNotifications()
        {
            return Task.CompletedTask;
        }
    }
}
