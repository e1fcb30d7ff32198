// Stands in for Prism's regions (Prism.Regions): a ContentControl named as a region by RegionManager.RegionName,
// and RequestNavigate, which shows the view registered for navigation under the given name in it, reusing a view
// shown there before when it (or its view model) agrees, and tells INavigationAware views and view models.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Prism.Common;
using Prism.Ioc;

namespace Prism.Regions
{
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public T GetValue<T>(string key) => this[key] is T value ? value : default;

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NavigationContext
    {
        public NavigationContext(Uri uri, NavigationParameters parameters)
        {
            Uri = uri;
            Parameters = parameters ?? new NavigationParameters();
        }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result, Exception error = null)
        {
            Context = context;
            Result = result;
            Error = error;
        }

        public NavigationContext Context { get; }
        public bool? Result { get; }
        public Exception Error { get; }
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IRegionManager
    {
        void RequestNavigate(string regionName, string source);
        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters = null);
    }

    public class RegionManager : IRegionManager
    {
        /// <summary>The controls named as regions, by region name.</summary>
        private static readonly Dictionary<string, ContentControl> _hosts = new Dictionary<string, ContentControl>();
        /// <summary>The views each region has shown, by region name.</summary>
        private readonly Dictionary<string, List<object>> _views = new Dictionary<string, List<object>>();
        private readonly IContainerExtension _container;

        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, RegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null));

        public RegionManager(IContainerExtension container)
        {
            _container = container;
        }

        public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);

        public static IRegionManager GetRegionManager(DependencyObject obj) => (IRegionManager)obj.GetValue(RegionManagerProperty);

        public static void SetRegionManager(DependencyObject obj, IRegionManager value) => obj.SetValue(RegionManagerProperty, value);

        /// <summary>Regions are known as soon as their control is created; nothing waits to be updated.</summary>
        public static void UpdateRegions()
        {
        }

        /// <summary>
        /// Only a ContentControl becomes a region here, where Prism also adapts ItemsControl and
        /// Selector. All RegionManager instances share this one static table, so a second control
        /// given the same name replaces the first without notice, where Prism keeps regions per
        /// region manager and throws on a duplicate name.
        /// </summary>
        private static void RegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ContentControl host && e.NewValue is string name)
            {
                _hosts[name] = host;
            }
        }

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null, null);

        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
            => RequestNavigate(regionName, source, null, navigationParameters);

        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters = null)
        {
            // Prism reads the query part of source into the parameters; here it is not read, and
            // the whole string is used as the view's registration name.
            var context = new NavigationContext(new Uri(source, UriKind.RelativeOrAbsolute), navigationParameters);
            try
            {
                if (!_hosts.TryGetValue(regionName, out var host))
                {
                    throw new InvalidOperationException($"There is no region named {regionName}.");
                }
                host.Dispatcher.Invoke(() =>
                {
                    if (!_views.TryGetValue(regionName, out var views))
                    {
                        _views[regionName] = views = new List<object>();
                    }
                    // A view shown before matches only when its type's short name equals source;
                    // Prism also accepts the type's full name.
                    var view = views.FirstOrDefault(v => v.GetType().Name == source && IsNavigationTarget(v, context));
                    if (view == null)
                    {
                        view = _container.Resolve(typeof(object), source);
                        MvvmHelpers.AutowireViewModel(view);
                        views.Add(view);
                    }
                    if (host.Content != null && !ReferenceEquals(host.Content, view))
                    {
                        MvvmHelpers.ViewAndViewModelAction<INavigationAware>(host.Content, n => n.OnNavigatedFrom(context));
                    }
                    host.Content = view;
                    MvvmHelpers.ViewAndViewModelAction<INavigationAware>(view, n => n.OnNavigatedTo(context));
                });
                navigationCallback?.Invoke(new NavigationResult(context, true));
            }
            catch (Exception ex)
            {
                // As in Prism, a failed navigation is only reported to the callback, if there is one.
                navigationCallback?.Invoke(new NavigationResult(context, false, ex));
            }
        }

        private static bool IsNavigationTarget(object view, NavigationContext context)
        {
            var aware = MvvmHelpers.GetImplementerFromViewOrViewModel<INavigationAware>(view);
            return aware == null || aware.IsNavigationTarget(context);
        }
    }
}
