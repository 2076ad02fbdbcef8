// Stand-in for Prism's event aggregator: one event object per type, whose subscribers run in
// order on the publisher's thread.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    /// <summary>
    /// Hands out one shared event object per event type.
    /// </summary>
    public interface IEventAggregator
    {
        /// <summary>
        /// The event of that type, created on first use.
        /// </summary>
        TEventType GetEvent<TEventType>() where TEventType : new();
    }

    /// <summary>
    /// Keeps one event object per event type.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> _events = new Dictionary<Type, object>();

        /// <summary>
        /// The event of that type, created on first use.
        /// </summary>
        public TEventType GetEvent<TEventType>() where TEventType : new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out object found))
                {
                    found = new TEventType();
                    _events.Add(typeof(TEventType), found);
                }
                return (TEventType)found;
            }
        }
    }

    /// <summary>
    /// An event without a payload.
    /// </summary>
    public class PubSubEvent
    {
        private readonly List<Action> _subscribers = new List<Action>();

        /// <summary>
        /// Adds an action that every later Publish calls.
        /// </summary>
        public void Subscribe(Action action)
        {
            lock (_subscribers)
            {
                _subscribers.Add(action);
            }
        }

        /// <summary>
        /// Calls each subscriber in the order they subscribed, on this thread.
        /// </summary>
        public void Publish()
        {
            Action[] subscribers;
            lock (_subscribers)
            {
                subscribers = _subscribers.ToArray();
            }
            foreach (Action subscriber in subscribers)
            {
                subscriber();
            }
        }
    }
}
