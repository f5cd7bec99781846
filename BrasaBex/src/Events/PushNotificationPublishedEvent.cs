/*
 * Payload-free Prism event signalling that a push notification was published.
 */
using Prism.Events;

namespace BrasaBex.Events
{
    public class PushNotificationPublishedEvent : PubSubEvent { }
}
