using Prism.Events;

namespace BrasaBex.Events
{
    /// <summary>
    /// Payload is the notification id and its deep link.
    /// </summary>
    public class OnPushNotificationReceivedEvent : PubSubEvent<(string id, string deeplink)> { }
}
