/*
 * Declares the container contracts. IContainerRegistry registers type mappings, singletons and
 * ready instances, and IContainerProvider resolves and checks them by type and optional name.
 * IContainerExtension joins both and exposes the underlying DryIoc container. Registration methods
 * return the registry, so calls can be chained.
 */
using System;

namespace Prism.Ioc
{
    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
        global::DryIoc.IContainer Instance { get; }
        void FinalizeExtension();
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, string name);
        T Resolve<T>();
        T Resolve<T>(string name);
        bool IsRegistered(Type type);

        bool IsRegistered(Type type, string name);

        bool IsRegistered<T>();
    }

    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry Register(Type from, Type to, string name);

        IContainerRegistry Register<T>();

        /// <summary>
        /// The TTo : TFrom constraint rejects, at compile time, an implementation that is not
        /// assignable to the service type.
        /// </summary>
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterSingleton<T>();

        IContainerRegistry RegisterInstance<T>(T instance);

        IContainerRegistry RegisterInstance(Type type, object instance);
    }
}
