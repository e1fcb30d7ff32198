// Stands in for DryIoc's IContainer and Container: registration by service type and key (open
// generics included), transient and singleton reuse, and constructor injection on resolve.
using System.Reflection;

namespace DryIoc;

public interface IContainer
{
    void Register(Type serviceType, Type implementationType, Reuse reuse = null,
        IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null);

    void Register<TService>(Reuse reuse = null, IfAlreadyRegistered? ifAlreadyRegistered = null,
        object serviceKey = null);

    void Register<TService, TImplementation>(Reuse reuse = null,
        IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null)
        where TImplementation : TService;

    void RegisterInstance(Type serviceType, object instance,
        IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null);

    object Resolve(Type serviceType, object serviceKey = null);

    TService Resolve<TService>(object serviceKey = null);

    bool IsRegistered(Type serviceType, object serviceKey = null);
}

public sealed class Container : IContainer
{
    private readonly Rules _rules;

    /// <summary>
    /// Keyed by service type (an open generic definition for open registrations) and service key;
    /// null is the key of an unkeyed registration. Every caller registers with
    /// IfAlreadyRegistered.Replace, so one entry per type and key is kept and the last one wins.
    /// </summary>
    private readonly Dictionary<(Type Service, object Key), Registration> _registrations = new();
    private readonly Dictionary<(Type Service, object Key), (Registration Open, Registration Closed)> _closed = new();

    public Container(Func<Rules, Rules> configure) => _rules = configure(Rules.Default);

    public void Register(Type serviceType, Type implementationType, Reuse reuse = null,
        IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null)
    {
        reuse ??= Reuse.Transient;
        if (reuse == Reuse.Transient && _rules.ThrowOnRegisteringDisposableTransient
            && typeof(IDisposable).IsAssignableFrom(implementationType))
            throw new InvalidOperationException(
                $"Registering disposable transient '{implementationType.FullName}' is not allowed by the rules.");
        Add(serviceType, serviceKey, new Registration(implementationType, reuse, null));
    }

    public void Register<TService>(Reuse reuse = null, IfAlreadyRegistered? ifAlreadyRegistered = null,
        object serviceKey = null)
        => Register(typeof(TService), typeof(TService), reuse, ifAlreadyRegistered, serviceKey);

    public void Register<TService, TImplementation>(Reuse reuse = null,
        IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null)
        where TImplementation : TService
        => Register(typeof(TService), typeof(TImplementation), reuse, ifAlreadyRegistered, serviceKey);

    public void RegisterInstance(Type serviceType, object instance,
        IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null)
        => Add(serviceType, serviceKey, new Registration(instance?.GetType() ?? serviceType, Reuse.Singleton, instance));

    public TService Resolve<TService>(object serviceKey = null) => (TService)Resolve(typeof(TService), serviceKey);

    public bool IsRegistered(Type serviceType, object serviceKey = null) => Find(serviceType, serviceKey) != null;

    public object Resolve(Type serviceType, object serviceKey = null)
    {
        var registration = Find(serviceType, serviceKey)
            ?? throw new InvalidOperationException(
                $"Unable to resolve '{serviceType.FullName}'{(serviceKey != null ? $" with key '{serviceKey}'" : "")}: it is not registered.");
        if (registration.Reuse == Reuse.Transient)
            return Create(registration.ImplementationType);
        // A singleton is created once under its own lock; other registrations resolve meanwhile.
        lock (registration)
            return registration.Instance ??= Create(registration.ImplementationType);
    }

    private void Add(Type serviceType, object serviceKey, Registration registration)
    {
        lock (_registrations)
            _registrations[(serviceType, serviceKey)] = registration;
    }

    /// <summary>
    /// An exact registration wins; a closed generic such as ILogger&lt;App&gt; otherwise falls back to
    /// the open registration of ILogger&lt;&gt;, closed over the same type arguments; the closed
    /// registration is kept so a singleton is shared per closed type.
    /// </summary>
    private Registration Find(Type serviceType, object serviceKey)
    {
        lock (_registrations)
        {
            if (_registrations.TryGetValue((serviceType, serviceKey), out var registration))
                return registration;
            if (!serviceType.IsConstructedGenericType
                || !_registrations.TryGetValue((serviceType.GetGenericTypeDefinition(), serviceKey), out var open))
                return null;
            // Kept apart from the registrations and tied to the open one, so replacing the open
            // registration later also replaces what it served.
            if (_closed.TryGetValue((serviceType, serviceKey), out var made) && made.Open == open)
                return made.Closed;
            var closed = new Registration(
                open.ImplementationType.MakeGenericType(serviceType.GetGenericArguments()), open.Reuse, null);
            _closed[(serviceType, serviceKey)] = (open, closed);
            return closed;
        }
    }

    /// <summary>
    /// Takes the public constructor with the most parameters that can all be satisfied: a
    /// parameter is satisfied by a registration of its type, or else by its default value.
    /// </summary>
    private object Create(Type implementationType)
    {
        var constructor = implementationType.GetConstructors()
            .OrderByDescending(c => c.GetParameters().Length)
            .FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || IsRegistered(p.ParameterType)))
            ?? throw new InvalidOperationException(
                $"Unable to resolve '{implementationType.FullName}': no public constructor has resolvable arguments.");
        var arguments = constructor.GetParameters()
            .Select(p => IsRegistered(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue)
            .ToArray();
        // An exception thrown by the constructor reaches the caller as it is, not wrapped.
        return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
    }

    private sealed class Registration
    {
        public Registration(Type implementationType, Reuse reuse, object instance)
        {
            ImplementationType = implementationType;
            Reuse = reuse;
            Instance = instance;
        }

        public Type ImplementationType { get; }
        public Reuse Reuse { get; }
        public object Instance { get; set; }
    }
}
