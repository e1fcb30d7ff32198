/*
 * Static entry point for regions: setting the RegionName attached property on a control registers
 * that control as a region with the single shared RegionManagerImpl. It also keeps two
 * process-wide tables, one from navigation name to view type and one from region name to views
 * queued before the region exists. RegionManagerExtensions fills them, and RegionManagerImpl
 * drains a region's queue when the region registers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Prism.Ioc;
using Prism.Navigation;

namespace Prism.Navigation.Regions
{
    /// <summary>
    /// Static class host for attached regions properties and navigation entrypoint.
    /// </summary>
    public static class RegionManager
    {
        public static readonly AttachedProperty<string> RegionNameProperty =
            AvaloniaProperty.RegisterAttached<Control, string>(
                "RegionName",
                typeof(RegionManager));

        public static readonly AttachedProperty<IRegionManager> RegionManagerProperty =
            AvaloniaProperty.RegisterAttached<Control, IRegionManager>(
                "RegionManager",
                typeof(RegionManager));

        /// <summary>
        /// Ordinal, case-sensitive keys; registering the same name again replaces the type.
        /// </summary>
        private static readonly Dictionary<string, Type> _viewNameToType = new Dictionary<string, Type>(StringComparer.Ordinal);
        /// <summary>
        /// Views queued per region name, in the order they were registered.
        /// </summary>
        private static readonly Dictionary<string, List<Type>> _pendingViews = new Dictionary<string, List<Type>>(StringComparer.Ordinal);

        static RegionManager()
        {
            // Subscribing once in the static constructor means a RegionName set in markup or code
            // on any control reaches OnRegionNameChanged.
            RegionNameProperty.Changed.Subscribe(new AnonymousObserver<AvaloniaPropertyChangedEventArgs<string>>(OnRegionNameChanged));
        }

        public static void SetRegionName(Control control, string value)
        {
            control.SetValue(RegionNameProperty, value);
            // The Changed handler also registers, so a changing value registers twice;
            // RegisterControl returns early when the same host is already registered under that
            // name.
            if (!string.IsNullOrEmpty(value))
            {
                DefaultManager.RegisterControl(value, control);
            }
        }

        public static string GetRegionName(Control control) => control.GetValue(RegionNameProperty);

        public static void SetRegionManager(Control control, IRegionManager value) =>
            control.SetValue(RegionManagerProperty, value);

        public static IRegionManager GetRegionManager(Control control) => control.GetValue(RegionManagerProperty);

        /// <summary>
        /// One shared manager for the process; Default exposes the same instance as IRegionManager.
        /// </summary>
        internal static RegionManagerImpl DefaultManager { get; } = new RegionManagerImpl();

        public static IRegionManager Default => DefaultManager;

        public static void RegisterViewWithName(string name, Type viewType)
        {
            _viewNameToType[name] = viewType;
        }

        public static Type? ResolveViewType(string name)
        {
            return _viewNameToType.TryGetValue(name, out var type) ? type : null;
        }

        internal static void AddPendingView(string regionName, Type viewType)
        {
            if (!_pendingViews.TryGetValue(regionName, out var list))
            {
                list = new List<Type>();
                _pendingViews[regionName] = list;
            }

            // Duplicates are kept, so a type queued twice is resolved and added twice.
            list.Add(viewType);
        }

        internal static IEnumerable<Type> DrainPendingViews(string regionName)
        {
            if (_pendingViews.TryGetValue(regionName, out var list))
            {
                // The queue is removed before it is returned, so queued views are handed out once
                // and a second call for the same name gets an empty sequence.
                _pendingViews.Remove(regionName);
                return list;
            }

            return Array.Empty<Type>();
        }

        private static void OnRegionNameChanged(AvaloniaPropertyChangedEventArgs<string> e)
        {
            if (e.Sender is Control control)
            {
                // Clearing or emptying the name does not unregister the region; the old entry
                // stays in the manager.
                string? name = e.NewValue.GetValueOrDefault();
                if (!string.IsNullOrEmpty(name))
                {
                    DefaultManager.RegisterControl(name, control);
                }
            }
        }
    }
}
