/*
 * Adapts a DryIoc container to the registry and provider interfaces. Every registration passes
 * IfAlreadyRegistered.Replace, so registering a service type again, or the same type under the
 * same name, replaces the earlier mapping instead of adding one. Register methods use
 * Reuse.Transient, which creates a new object per resolve, and RegisterSingleton methods use
 * Reuse.Singleton, which shares one object; named calls pass the name as DryIoc's service key.
 */
using DryIoc;
using System;

namespace Prism.Ioc
{
    public sealed class DryIocContainerExtension : IContainerExtension
    {
        public IContainer Instance { get; }

        /// <summary>
        /// The default container allows transient registrations of disposable types, which DryIoc's
        /// default rules reject when the type is registered.
        /// </summary>
        public DryIocContainerExtension()
            : this(new Container(rules => rules.WithoutThrowOnRegisteringDisposableTransient()))
        {
        }

        public DryIocContainerExtension(IContainer container) => Instance = container;

        /// <summary>
        /// Nothing to finish here, because each registration goes straight into the DryIoc
        /// container.
        /// </summary>
        public void FinalizeExtension() { }

        public object Resolve(Type type) => Instance.Resolve(type);
        public object Resolve(Type type, string name) => Instance.Resolve(type, serviceKey: name);
        public T Resolve<T>() => Instance.Resolve<T>();
        public T Resolve<T>(string name) => Instance.Resolve<T>(serviceKey: name);

        public bool IsRegistered(Type type) => Instance.IsRegistered(type);
        public bool IsRegistered(Type type, string name) => Instance.IsRegistered(type, serviceKey: name);
        public bool IsRegistered<T>() => IsRegistered(typeof(T));

        public IContainerRegistry Register(Type from, Type to)
        { Instance.Register(from, to, reuse: Reuse.Transient, ifAlreadyRegistered: IfAlreadyRegistered.Replace); return this; }

        public IContainerRegistry Register(Type from, Type to, string name)
        { Instance.Register(from, to, reuse: Reuse.Transient, ifAlreadyRegistered: IfAlreadyRegistered.Replace, serviceKey: name); return this; }

        public IContainerRegistry Register<T>()
        { Instance.Register<T>(reuse: Reuse.Transient, ifAlreadyRegistered: IfAlreadyRegistered.Replace); return this; }

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
        { Instance.Register<TFrom, TTo>(reuse: Reuse.Transient, ifAlreadyRegistered: IfAlreadyRegistered.Replace); return this; }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        { Instance.Register(from, to, reuse: Reuse.Singleton, ifAlreadyRegistered: IfAlreadyRegistered.Replace); return this; }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        { Instance.Register<TFrom, TTo>(reuse: Reuse.Singleton, ifAlreadyRegistered: IfAlreadyRegistered.Replace); return this; }

        public IContainerRegistry RegisterSingleton<T>()
        { Instance.Register<T>(reuse: Reuse.Singleton, ifAlreadyRegistered: IfAlreadyRegistered.Replace); return this; }

        /// <summary>
        /// The instance is registered under the static type T, not its runtime type, so after
        /// RegisterInstance&lt;IFoo&gt;(foo) it is found only as IFoo.
        /// </summary>
        public IContainerRegistry RegisterInstance<T>(T instance)
        { Instance.RegisterInstance(typeof(T), instance, ifAlreadyRegistered: IfAlreadyRegistered.Replace); return this; }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        { Instance.RegisterInstance(type, instance, ifAlreadyRegistered: IfAlreadyRegistered.Replace); return this; }
    }
}
