/*
 * Hands out one shared instance per event type, created on first request and kept in a thread-safe
 * dictionary for every later call.
 */
using System;
using System.Collections.Concurrent;

namespace Prism.Events
{
    public sealed class EventAggregator : IEventAggregator
    {
        private readonly ConcurrentDictionary<Type, EventBase> _events = new();

        public TEventType GetEvent<TEventType>()
            where TEventType : EventBase, new()
            => (TEventType)_events.GetOrAdd(typeof(TEventType), _ => new TEventType());
    }
}
