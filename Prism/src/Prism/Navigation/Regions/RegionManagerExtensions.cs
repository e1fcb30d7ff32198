/*
 * Registration helpers that link the container with RegionManager's tables. RegisterForNavigation
 * registers the view with the container, records it under a navigation name and, in the two-type
 * form, also maps the view to its view model for ViewModelLocationProvider. RegisterViewWithRegion
 * adds a resolved view to a region that already exists, or, for a type, queues it until that
 * region registers.
 */
using System;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;

namespace Prism.Navigation.Regions
{
    /// <summary>
    /// Extension helpers that need the concrete <see cref="RegionManager"/> for view-name
    /// resolution.
    /// </summary>
    public static class RegionManagerExtensions
    {
        /// <summary>
        /// Registers a view for navigation under the given <c>name</c>
        /// (defaulting to the type name).
        /// </summary>
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string? name = null)
            where TView : class
        {
            // Example: RegisterForNavigation<HomeView>() uses "HomeView", the simple type name
            // without namespace, so two views with the same class name in different namespaces
            // overwrite each other's entry.
            string viewName = name ?? typeof(TView).Name;
            containerRegistry.Register<TView>();
            RegionManager.RegisterViewWithName(viewName, typeof(TView));
            return containerRegistry;
        }

        /// <summary>
        /// Registers a view and its view model for navigation.
        /// </summary>
        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string? name = null)
            where TView : class
            where TViewModel : class
        {
            string viewName = name ?? typeof(TView).Name;
            containerRegistry.Register<TViewModel>();
            containerRegistry.Register<TView>();
            RegionManager.RegisterViewWithName(viewName, typeof(TView));
            // This mapping is what ContentControlRegion and ViewModelLocator consult first when
            // filling a view's DataContext.
            ViewModelLocationProvider.Register<TView, TViewModel>();
            return containerRegistry;
        }

        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, Type viewType)
        {
            if (regionManager.Regions.ContainsRegionWithName(regionName))
            {
                // Resolved immediately; a resolve failure propagates to the caller.
                var view = ContainerLocator.Container.Resolve(viewType);
                regionManager.Regions[regionName].Add(view);
            }
            else
            {
                RegionManager.AddPendingView(regionName, viewType);
            }

            return regionManager;
        }

        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, Func<object?> getContentDelegate)
        {
            // This overload has no pending queue: if the region is not registered yet, the
            // delegate is never called and nothing is added.
            if (regionManager.Regions.ContainsRegionWithName(regionName))
            {
                regionManager.Regions[regionName].Add(getContentDelegate());
            }

            return regionManager;
        }

        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, string viewName)
        {
            // An unknown navigation name is ignored without error.
            Type? view = RegionManager.ResolveViewType(viewName);
            if (view == null)
            {
                return regionManager;
            }

            return RegisterViewWithRegion(regionManager, regionName, view);
        }
    }
}
