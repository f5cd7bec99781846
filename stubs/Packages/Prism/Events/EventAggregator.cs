// Stand-in for Prism.Core (not served here): the app-wide event hub; one event instance per event
// type.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var @event))
                {
                    // Unlike Prism, which gives each new event the SynchronizationContext captured
                    // when the aggregator was built, this stub gives it none.
                    @event = new TEventType();
                    events.Add(typeof(TEventType), @event);
                }

                return (TEventType)@event;
            }
        }
    }
}
