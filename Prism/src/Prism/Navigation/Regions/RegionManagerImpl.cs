/*
 * Region registry behind RegionManager: controls become ContentControlRegion entries keyed by
 * name, and views queued for a name are resolved and added when that region appears. Every
 * RequestNavigate overload ends in one method that runs the navigation on the UI thread, either
 * directly or posted. DoNavigate looks up the region and delegates to its RequestNavigate, turning
 * a missing region or any thrown exception into a failed NavigationResult on the callback. Regions
 * wraps the same dictionary, so changes made through it and through RegisterControl are visible to
 * both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Threading;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;

namespace Prism.Navigation.Regions
{
    /// <summary>
    /// Concrete <see cref="IRegionManager"/> for the Avalonia client.
    /// Regions are <see cref="ContentControl"/>s registered explicitly via RegisterControl.
    /// </summary>
    internal sealed class RegionManagerImpl : IRegionManager
    {
        public IRegionCollection Regions { get; }

        private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>(StringComparer.Ordinal);

        public RegionManagerImpl()
        {
            // The collection wraps this dictionary rather than copying it.
            Regions = new RegionCollection(_regions);
        }

        internal void RegisterControl(string name, Control control)
        {
            if (_regions.TryGetValue(name, out var existing))
            {
                // The same name with the same host is a no-op; a different host under the same
                // name replaces the region, and the old region's views are dropped.
                if (existing is ContentControlRegion existingCc && existingCc.Host == control)
                {
                    return;
                }
            }

            var region = new ContentControlRegion(name, control);
            _regions[name] = region;

            // Drain any views that were registered before this region existed.
            foreach (var viewType in RegionManager.DrainPendingViews(name))
            {
                // Each queued view is resolved on its own; one that fails is skipped and the rest
                // are still added, the first successful one becoming active.
                try
                {
                    var view = ContainerLocator.Container.Resolve(viewType);
                    region.Add(view);
                }
                catch
                {
                }
            }
        }

        public IRegionManager RequestNavigate(string regionName, string source) =>
            RequestNavigate(regionName, source, _ => { }, new NavigationParameters());

        /// <summary>
        /// The Uri overloads pass OriginalString, so the region looks up exactly the text the Uri
        /// was created from.
        /// </summary>
        public IRegionManager RequestNavigate(string regionName, Uri source) =>
            RequestNavigate(regionName, source.OriginalString, _ => { }, new NavigationParameters());

        public IRegionManager RequestNavigate(string regionName, string source, INavigationParameters parameters) =>
            RequestNavigate(regionName, source, _ => { }, parameters);

        public IRegionManager RequestNavigate(string regionName, Uri source, INavigationParameters parameters) =>
            RequestNavigate(regionName, source.OriginalString, _ => { }, parameters);

        public IRegionManager RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback) =>
            RequestNavigate(regionName, source, navigationCallback, new NavigationParameters());

        public IRegionManager RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback, INavigationParameters parameters)
        {
            // Off the UI thread, navigation is posted and this method returns before it runs; the
            // callback then fires later on the UI thread.
            if (Dispatcher.UIThread.CheckAccess())
            {
                DoNavigate(regionName, source, navigationCallback, parameters);
            }
            else
            {
                Dispatcher.UIThread.Post(() => DoNavigate(regionName, source, navigationCallback, parameters));
            }

            return this;
        }

        private void DoNavigate(string regionName, string source, Action<NavigationResult> navigationCallback, INavigationParameters parameters)
        {
            try
            {
                if (!_regions.TryGetValue(regionName, out var region))
                {
                    // A missing region is reported through the callback rather than thrown.
                    var ctx = new NavigationContext(null!, new Uri(source, UriKind.RelativeOrAbsolute), parameters);
                    navigationCallback(new NavigationResult(ctx, new InvalidOperationException($"Region '{regionName}' not registered")));
                    return;
                }

                region.RequestNavigate(source, navigationCallback, parameters);
            }
            catch (Exception ex)
            {
                // Builds the error context's Uri without throwing, falling back to an empty
                // relative Uri when source cannot be parsed, which covers a failure raised by Uri
                // parsing inside the region.
                var uri = Uri.TryCreate(source, UriKind.RelativeOrAbsolute, out var parsed) ? parsed : new Uri(string.Empty, UriKind.Relative);
                var ctx = new NavigationContext(null!, uri, parameters);
                navigationCallback(new NavigationResult(ctx, ex));
            }
        }

        /// <summary>
        /// Live view over the manager's dictionary: Add keys by region.Name and overwrites any
        /// region of that name, and the indexer throws KeyNotFoundException for an unknown name.
        /// </summary>
        private sealed class RegionCollection : IRegionCollection
        {
            private readonly Dictionary<string, IRegion> _inner;

            public RegionCollection(Dictionary<string, IRegion> inner)
            {
                _inner = inner;
            }

            public IRegion this[string regionName] => _inner[regionName];

            public bool ContainsRegionWithName(string regionName) => _inner.ContainsKey(regionName);

            public void Add(IRegion region) => _inner[region.Name] = region;

            public void Remove(string regionName) => _inner.Remove(regionName);

            public IEnumerator<IRegion> GetEnumerator() => _inner.Values.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
