// Stands in for Prism's event aggregator (Prism.Events): one event object per type, subscribers
// called on the publisher's thread, on the UI thread (the SynchronizationContext the aggregator was
// created on: the WPF Dispatcher when the app creates it) or on a pool thread.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = _syncContext };
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public sealed class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
        /// <summary>
        /// Subscribers are held by strong references here, unlike Prism, which by default holds
        /// them weakly, so a subscriber here stays alive and is called until it unsubscribes.
        /// </summary>
        private readonly List<(SubscriptionToken Token, Delegate Action, ThreadOption Option)> _subscriptions = new();

        public SynchronizationContext SynchronizationContext { get; set; }

        protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption)
        {
            var token = new SubscriptionToken();
            lock (_subscriptions)
                _subscriptions.Add((token, action, threadOption));
            return token;
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                int index = _subscriptions.FindIndex(s => s.Action.Equals(action));
                if (index >= 0)
                    _subscriptions.RemoveAt(index);
            }
        }

        protected void InternalPublish(Action<Delegate> invoke)
        {
            List<(SubscriptionToken Token, Delegate Action, ThreadOption Option)> current;
            lock (_subscriptions)
                current = new List<(SubscriptionToken, Delegate, ThreadOption)>(_subscriptions);
            foreach (var subscription in current)
            {
                var action = subscription.Action;
                switch (subscription.Option)
                {
                    // A publish already on the UI context, or with no context, runs inline here,
                    // unlike Prism, which always posts UIThread subscribers and throws at
                    // Subscribe without a context.
                    case ThreadOption.UIThread when SynchronizationContext != null && SynchronizationContext.Current != SynchronizationContext:
                        SynchronizationContext.Post(_ => invoke(action), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => invoke(action));
                        break;
                    default:
                        invoke(action);
                        break;
                }
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread)
            => InternalSubscribe(action, threadOption);

        public void Publish() => InternalPublish(action => ((Action)action)());
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread)
            => InternalSubscribe(action, threadOption);

        public void Unsubscribe(Action<TPayload> subscriber) => InternalUnsubscribe(subscriber);

        public void Publish(TPayload payload) => InternalPublish(action => ((Action<TPayload>)action)(payload));
    }
}
