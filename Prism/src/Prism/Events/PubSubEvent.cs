/*
 * Implements publish/subscribe events with and without a payload. Subscribe wraps the handler in a
 * subscription that holds it either strongly or only weakly by target and method, adds it to the
 * base list under the lock and returns a token whose Dispose removes it again. Publish copies the
 * list under the lock, asks each subscription for an executor, drops those whose target was
 * collected and runs the rest on the publisher thread, the UI thread or the thread pool, as each
 * subscription's ThreadOption says. Payload subscriptions may also carry a filter that must accept
 * the payload before the handler runs.
 */
using Avalonia.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Prism.Events;

public sealed class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
{
    /// <summary>
    /// Tokens compare by this random id alone, so removal by token finds exactly the subscription
    /// the token was made for.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();
    private readonly Action<SubscriptionToken> _unsubscribe;

    internal SubscriptionToken(Action<SubscriptionToken> unsubscribe) => _unsubscribe = unsubscribe;

    /// <summary>
    /// Disposing twice does nothing more, because the second RemoveAll finds no match.
    /// </summary>
    public void Dispose() => _unsubscribe(this);
    public bool Equals(SubscriptionToken? other) => other is not null && Id == other.Id;
    public override bool Equals(object? obj) => Equals(obj as SubscriptionToken);
    public override int GetHashCode() => Id.GetHashCode();
}

public class PubSubEvent : EventBase
{
    public SubscriptionToken Subscribe(Action action) =>
        Subscribe(action, ThreadOption.PublisherThread, false);

    public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) =>
        Subscribe(action, threadOption, false);

    public SubscriptionToken Subscribe(Action action, bool keepSubscriberReferenceAlive) =>
        Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

    public SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
    {
        var subscription = new ActionSubscription(action, threadOption, keepSubscriberReferenceAlive);
        // The token captures the removal closure, so disposing it needs no other reference to the
        // event.
        var token = new SubscriptionToken(t =>
        {
            lock (_syncRoot) { _subscriptions.RemoveAll(s => s.SubscriptionToken == t); }
        });
        // The token is set before the subscription is added, so no publish sees the subscription
        // without one.
        subscription.SubscriptionToken = token;
        lock (_syncRoot) { _subscriptions.Add(subscription); }
        return token;
    }

    public void Publish()
    {
        IEventSubscription[] snapshot;
        // Handlers run outside the lock on a copy, so a handler can subscribe or unsubscribe
        // during Publish without changing the list being iterated, and the lock is not held while
        // handlers run.
        lock (_syncRoot) { snapshot = _subscriptions.ToArray(); }
        List<IEventSubscription>? dead = null;
        foreach (var sub in snapshot)
        {
            var execute = sub.GetExecutionStrategy();
            // A null executor means the weakly held target was collected; such subscriptions are
            // removed after the loop.
            if (execute == null) { (dead ??= new()).Add(sub); continue; }
            // A throwing handler is ignored so later subscribers still run; this covers only work
            // run inline, not work posted to the UI thread or the thread pool.
            try { execute(Array.Empty<object>()); } catch { }
        }
        // Removal is by subscription reference, so a subscription that was already removed through
        // its token in the meantime is simply not found.
        if (dead != null) lock (_syncRoot) foreach (var d in dead) _subscriptions.Remove(d);
    }

    public void Unsubscribe(Action subscriber)
    {
        // Removes every subscription that matches the handler, so a handler subscribed twice is
        // removed in one call.
        lock (_syncRoot)
            _subscriptions.RemoveAll(s => s is ActionSubscription a && a.MatchesAction(subscriber));
    }

    public bool Contains(Action subscriber)
    {
        lock (_syncRoot) return _subscriptions.OfType<ActionSubscription>().Any(a => a.MatchesAction(subscriber));
    }
}

public class PubSubEvent<TPayload> : EventBase
{
    public SubscriptionToken Subscribe(Action<TPayload> action) =>
        Subscribe(action, ThreadOption.PublisherThread, false, null);

    public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) =>
        Subscribe(action, threadOption, false, null);

    public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive) =>
        Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);

    public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) =>
        Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

    public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption,
        bool keepSubscriberReferenceAlive, Predicate<TPayload>? filter)
    {
        var subscription = new ActionSubscription<TPayload>(action, threadOption, keepSubscriberReferenceAlive, filter);
        var token = new SubscriptionToken(t =>
        {
            lock (_syncRoot) { _subscriptions.RemoveAll(s => s.SubscriptionToken == t); }
        });
        subscription.SubscriptionToken = token;
        lock (_syncRoot) { _subscriptions.Add(subscription); }
        return token;
    }

    public void Publish(TPayload payload)
    {
        IEventSubscription[] snapshot;
        lock (_syncRoot) { snapshot = _subscriptions.ToArray(); }
        List<IEventSubscription>? dead = null;
        foreach (var sub in snapshot)
        {
            var execute = sub.GetExecutionStrategy();
            if (execute == null) { (dead ??= new()).Add(sub); continue; }
            try { execute(new object[] { payload! }); } catch { }
        }
        if (dead != null) lock (_syncRoot) foreach (var d in dead) _subscriptions.Remove(d);
    }

    public void Unsubscribe(Action<TPayload> subscriber)
    {
        lock (_syncRoot)
            _subscriptions.RemoveAll(s => s is ActionSubscription<TPayload> a && a.MatchesAction(subscriber));
    }

    public bool Contains(Action<TPayload> subscriber)
    {
        lock (_syncRoot) return _subscriptions
            .OfType<ActionSubscription<TPayload>>().Any(a => a.MatchesAction(subscriber));
    }
}

// ── Subscription implementations ─────────────────────────────────────────

internal abstract class SubscriptionBase : IEventSubscription
{
    /// <summary>
    /// Returns null once the subscriber is gone; otherwise it returns a delegate that takes the
    /// publish arguments.
    /// </summary>
    public abstract Action<object[]>? GetExecutionStrategy();
    public SubscriptionToken? SubscriptionToken { get; set; }
}

internal sealed class ActionSubscription : SubscriptionBase
{
    private readonly WeakReference? _weakTarget;
    private readonly MethodInfo? _method;
    private readonly Action? _strong;
    private readonly ThreadOption _threadOption;

    public ActionSubscription(Action action, ThreadOption threadOption, bool keepAlive)
    {
        _threadOption = threadOption;
        // A handler with no target, such as a static method, is held strongly because there is
        // nothing to reference weakly; a lambda that captures locals has a closure object as its
        // target, and the weak reference alone does not keep that object alive.
        if (keepAlive || action.Target == null) { _strong = action; return; }
        _weakTarget = new(action.Target);
        _method = action.Method;
    }

    /// <summary>
    /// Strong subscriptions use delegate equality; weak ones compare target and method and stop
    /// matching once the target has been collected.
    /// </summary>
    public bool MatchesAction(Action other) => _strong != null
        ? _strong == other
        : _weakTarget?.Target != null && _method != null
          && _weakTarget.Target == other.Target && _method == other.Method;

    public override Action<object[]>? GetExecutionStrategy()
    {
        if (_strong != null)
            return _ => Dispatch(_strong, _threadOption);
        var instance = _weakTarget?.Target;
        if (instance == null || _method == null) return null;
        // The delegate is rebuilt from target and method on each publish and is held only by the
        // returned executor.
        var action = (Action)Delegate.CreateDelegate(typeof(Action), instance, _method);
        return _ => Dispatch(action, _threadOption);
    }

    /// <summary>
    /// UIThread runs inline when already on the UI thread and posts otherwise, BackgroundThread
    /// queues to the thread pool, and PublisherThread and any other value run inline.
    /// </summary>
    internal static void Dispatch(Action action, ThreadOption opt)
    {
        switch (opt)
        {
            case ThreadOption.UIThread:
                if (Dispatcher.UIThread.CheckAccess()) action();
                else Dispatcher.UIThread.Post(action);
                break;
            case ThreadOption.BackgroundThread:
                System.Threading.ThreadPool.QueueUserWorkItem(_ => action());
                break;
            default: action(); break;
        }
    }
}

internal sealed class ActionSubscription<T> : SubscriptionBase
{
    private readonly WeakReference? _weakTarget;
    private readonly MethodInfo? _method;
    private readonly Action<T>? _strong;
    private readonly ThreadOption _threadOption;
    /// <summary>
    /// The filter is held strongly, whatever keepAlive says.
    /// </summary>
    private readonly Predicate<T>? _filter;

    public ActionSubscription(Action<T> action, ThreadOption threadOption, bool keepAlive, Predicate<T>? filter)
    {
        _threadOption = threadOption;
        _filter = filter;
        if (keepAlive || action.Target == null) { _strong = action; return; }
        _weakTarget = new(action.Target);
        _method = action.Method;
    }

    public bool MatchesAction(Action<T> other) => _strong != null
        ? _strong == other
        : _weakTarget?.Target != null && _method != null
          && _weakTarget.Target == other.Target && _method == other.Method;

    public override Action<object[]>? GetExecutionStrategy()
    {
        var action = _strong;
        if (action == null)
        {
            var instance = _weakTarget?.Target;
            if (instance == null || _method == null) return null;
            action = (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), instance, _method);
        }
        return args =>
        {
            // Publish passes the payload as the only element of the arguments.
            var payload = (T)args[0];
            // The filter runs on the publishing thread before dispatch, and a rejected payload
            // reaches no handler: with the filter p => p > 0, publishing 0 runs nothing.
            if (_filter != null && !_filter(payload)) return;
            ActionSubscription.Dispatch(() => action(payload), _threadOption);
        };
    }
}
