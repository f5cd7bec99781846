/*
 * Payload-free Prism event raised when the unviewed messages cache changes.
 */
using Prism.Events;

namespace BrasaBex.Events
{
    public class UnviewedMessagesCacheUpdated : PubSubEvent { }
}
