// Stands in for Prism's container registration (Prism.Ioc, the WPF part): registering types, views for
// navigation, dialogs and dialog windows, as the WPF app calls it.
using System.Windows;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry Register(Type from, Type to, string name);
        bool IsRegistered(Type type);
    }

    /// <summary>The container (IContainerProvider and ContainerLocator come from Prism.Core).</summary>
    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
        object Resolve(Type type, string name);
    }

    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainerExtension container, string name) => (T)container.Resolve(typeof(T), name);

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry Register<T>(this IContainerRegistry registry) => registry.Register(typeof(T), typeof(T));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance)
            => registry.RegisterInstance(typeof(T), instance);

        /// <summary>A view that a region navigates to by name (the type's name when none is given).</summary>
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
            => registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        /// <summary>A dialog view shown by name, its view model found by the naming rule.</summary>
        public static IContainerRegistry RegisterDialog<TView>(this IContainerRegistry registry, string name = null)
            => registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        /// <summary>A dialog view shown by name, with the view model it uses.</summary>
        public static IContainerRegistry RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name = null)
            where TViewModel : IDialogAware
        {
            ViewModelLocationProvider.Register(typeof(TView).ToString(), typeof(TViewModel));
            return registry.RegisterDialog<TView>(name);
        }

        /// <summary>The window dialogs are shown in when no window name is given.</summary>
        public static IContainerRegistry RegisterDialogWindow<TWindow>(this IContainerRegistry registry) where TWindow : IDialogWindow
            => registry.Register(typeof(IDialogWindow), typeof(TWindow));

        /// <summary>A window that Show/ShowDialog name as their host.</summary>
        public static IContainerRegistry RegisterDialogWindow<TWindow>(this IContainerRegistry registry, string name) where TWindow : IDialogWindow
            => registry.Register(typeof(IDialogWindow), typeof(TWindow), name);
    }
}
