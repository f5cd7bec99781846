/*
 * Prism event carrying a single string payload for a received push token.
 */
using Prism.Events;

namespace BrasaBex.Events
{
    public class OnPushTokenReceivedEvent : PubSubEvent<string> { }
}
