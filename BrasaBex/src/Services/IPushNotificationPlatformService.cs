using System.Threading.Tasks;

namespace BrasaBex.Services
{
    /// <summary>
    /// Service for platform specific calls for push notifications service
    /// </summary>
    public interface IPushNotificationPlatformService
    {
        /// <summary>
        /// Removes this device's registration through the platform layer.
        /// </summary>
        Task UnregisterDevice();
        /// <summary>
        /// Returns the token synchronously as a string rather than a task.
        /// </summary>
        string RequestNewToken();
        Task DismissPushNotification(string id);
        Task DismissAllChatNotifications();
    }
}
