using Prism.Events;

namespace BrasaBex.Events
{
    /// <summary>
    /// Payload is an id and message text pair.
    /// </summary>
    public class OnPushNotificationReceivedEvent : PubSubEvent<(string id, string message)> { }
}
