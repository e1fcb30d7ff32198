/*
 * Base for events: a subscription list that PubSubEvent reads and changes only while holding
 * _syncRoot.
 */
using System.Collections.Generic;

namespace Prism.Events
{
    public abstract class EventBase
    {
        protected readonly object _syncRoot = new();
        protected readonly List<IEventSubscription> _subscriptions = new();
        protected internal IEnumerable<IEventSubscription> Subscriptions => _subscriptions;
    }
}
