/*
 * Prism pub-sub event with no payload, for a chat closing.
 */
using Prism.Events;

namespace BrasaBex.Events
{
    public class OnChatClosedEvent : PubSubEvent { }
}
