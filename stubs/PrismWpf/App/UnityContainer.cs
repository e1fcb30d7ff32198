// Stands in for the Unity container behind Prism.Unity: type and named registrations, singletons, instances,
// open generics, and constructor injection (the constructor with the most parameters).
using System.Collections.Concurrent;
using System.Reflection;
using Prism.Ioc;

namespace Unity
{
    public class UnityContainer : IContainerExtension
    {
        private sealed class Registration
        {
            public Type To;
            public bool Singleton;
            public object Instance;
        }

        private readonly ConcurrentDictionary<(Type, string), Registration> _registrations = new ConcurrentDictionary<(Type, string), Registration>();
        private readonly object _lock = new object();

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            _registrations[(type, null)] = new Registration { To = instance.GetType(), Singleton = true, Instance = instance };
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            _registrations[(from, null)] = new Registration { To = to, Singleton = true };
            return this;
        }

        public IContainerRegistry Register(Type from, Type to) => Register(from, to, null);

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            _registrations[(from, name)] = new Registration { To = to };
            return this;
        }

        public bool IsRegistered(Type type) => _registrations.ContainsKey((type, null));

        public object Resolve(Type type) => Resolve(type, null);

        public object Resolve(Type type, string name)
        {
            if (_registrations.TryGetValue((type, name), out var registration))
            {
                if (!registration.Singleton)
                {
                    return Create(registration.To);
                }
                lock (_lock)
                {
                    return registration.Instance ??= Create(registration.To);
                }
            }
            if (name == null && type.IsGenericType
                && _registrations.TryGetValue((type.GetGenericTypeDefinition(), null), out var open))
            {
                return Create(open.To.MakeGenericType(type.GetGenericArguments()));
            }
            if (name == null && (type == typeof(IContainerProvider) || type == typeof(IContainerExtension) || type == typeof(IContainerRegistry)))
            {
                return this;
            }
            if (name != null || type.IsAbstract || type.IsInterface || type.IsPrimitive || type == typeof(string))
            {
                // Unity reports an unresolvable type with ResolutionFailedException, not
                // InvalidOperationException.
                throw new InvalidOperationException($"Nothing is registered for {type}{(name == null ? "" : " named " + name)}.");
            }
            return Create(type);
        }

        private object Create(Type type)
        {
            var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault()
                ?? throw new InvalidOperationException($"{type} has no public constructor.");
            var arguments = constructor.GetParameters()
                .Select(p => p.HasDefaultValue && !CanResolve(p.ParameterType) ? p.DefaultValue : Resolve(p.ParameterType))
                .ToArray();
            return constructor.Invoke(arguments);
        }

        private bool CanResolve(Type type)
            => _registrations.ContainsKey((type, null))
               || (type.IsGenericType && _registrations.ContainsKey((type.GetGenericTypeDefinition(), null)))
               || (type.IsClass && !type.IsAbstract && type != typeof(string));
    }
}
