/*
 * Declares the event aggregator contract, which returns an event of any requested type that
 * derives from EventBase and has a parameterless constructor, plus subscription and threading
 * options.
 */
using System;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }

        Action<object[]> GetExecutionStrategy();
    }

    public enum ThreadOption
    {
        PublisherThread = 0,
        UIThread = 1,
        BackgroundThread = 2,
    }
}
