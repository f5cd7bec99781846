/*
 * Declares a synchronous push-token getter and an asynchronous device unregistration.
 */
using System.Threading.Tasks;

namespace BrasaBex.Services
{
    public interface IPushNotificationsService
    {
        string GetPushNotificationToken();
        Task UnregisterDevice();
    }
}
