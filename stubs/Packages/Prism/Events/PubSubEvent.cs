// Stand-in for Prism.Core (not served here): events with and without a payload. Subscribers are
// held strongly and never removed (the app subscribes lambdas and never unsubscribes); Publish
// calls each of them synchronously on the publisher's thread, in subscription order.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public abstract class EventBase
    {
    }

    public class PubSubEvent : EventBase
    {
        private readonly List<Action> subscribers = new List<Action>();

        public void Subscribe(Action action)
        {
            lock (subscribers)
            {
                subscribers.Add(action);
            }
        }

        public void Publish()
        {
            Action[] snapshot;
            lock (subscribers)
            {
                snapshot = subscribers.ToArray();
            }

            foreach (var subscriber in snapshot)
            {
                subscriber();
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (subscribers)
            {
                subscribers.Add(action);
            }
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] snapshot;
            lock (subscribers)
            {
                snapshot = subscribers.ToArray();
            }

            foreach (var subscriber in snapshot)
            {
                subscriber(payload);
            }
        }
    }
}
