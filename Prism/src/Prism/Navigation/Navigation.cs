/*
 * Declares navigation contracts. INavigationParameters is a read-only string-keyed bag with no
 * Add, unlike IDialogParameters. The region types let views be added, removed and activated in
 * named regions and navigated to by name or Uri. INavigationAware and IRegionAware declare the
 * same three callbacks, so a target receives a NavigationContext on arrival and on departure and
 * answers whether it should take a request.
 */
using System;
using System.Collections.Generic;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        int Count { get; }

        IEnumerable<string> Keys { get; }

        object this[string key] { get; }

        bool ContainsKey(string key);

        T GetValue<T>(string key);

        /// <summary>
        /// Returns a sequence for a single key, where GetValue returns one value.
        /// </summary>
        IEnumerable<T> GetValues<T>(string key);

        bool TryGetValue<T>(string key, out T value);
    }
}

namespace Prism.Navigation.Regions
{
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IRegion
    {
        string Name { get; set; }

        IEnumerable<object> Views { get; }

        IEnumerable<object> ActiveViews { get; }

        object ActiveView { get; }

        void Add(object view);

        void Remove(object view);

        void Activate(object view);

        void RequestNavigate(string viewName, Action<NavigationResult> navigationCallback, INavigationParameters parameters);
    }

    public interface IRegionAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }

        bool ContainsRegionWithName(string regionName);

        void Add(IRegion region);

        /// <summary>
        /// Regions are added as IRegion objects but removed by name.
        /// </summary>
        void Remove(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        /// <summary>
        /// Every RequestNavigate overload returns the manager, so requests can be chained in one
        /// expression; only the overloads that take a callback report a NavigationResult.
        /// </summary>
        IRegionManager RequestNavigate(string regionName, string source);

        IRegionManager RequestNavigate(string regionName, Uri source);

        IRegionManager RequestNavigate(string regionName, string source, INavigationParameters parameters);

        IRegionManager RequestNavigate(string regionName, Uri source, INavigationParameters parameters);

        IRegionManager RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback);

        IRegionManager RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback, INavigationParameters parameters);
    }

    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }

    public interface IRegionNavigationService
    {
        IRegion Region { get; set; }

    }
}
