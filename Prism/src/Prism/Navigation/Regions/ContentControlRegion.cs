/*
 * Region that keeps a list of views and shows one active view as the host's Content. Add, Activate
 * and RequestNavigate all end in SetHostContent, which empties the host before assigning a
 * different view. RequestNavigate also looks the view type up by name through RegionManager,
 * reuses a view already in the region or creates one from the container, fills its DataContext
 * through ViewModelLocationProvider, and calls the INavigationAware hooks on the outgoing and
 * incoming view models. Its outcome, including most failures, is reported through the callback
 * rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Layout;
using Avalonia.Threading;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;

namespace Prism.Navigation.Regions
{
    /// <summary>
    /// An <see cref="IRegion"/> backed by a named <see cref="ContentControl"/> (or any
    /// <see cref="Control"/> with a <c>Content</c> property). The host control's content
    /// is swapped out on activate. Works equally for <see cref="ContentControl"/> and
    /// <see cref="ContentPresenter"/>.
    /// </summary>
    internal sealed class ContentControlRegion : IRegion
    {
        public Control Host { get; }
        public string Name { get; set; }

        public IEnumerable<object> Views => _views;
        /// <summary>
        /// At most one view is active, so this yields zero or one element.
        /// </summary>
        public IEnumerable<object> ActiveViews => ActiveView != null ? new[] { ActiveView } : Array.Empty<object>();
        public object? ActiveView { get; private set; }

        /// <summary>
        /// Add checks Contains first, so the list holds each view once, in the order the views were
        /// added.
        /// </summary>
        private readonly List<object> _views = new List<object>();

        public ContentControlRegion(string name, Control host)
        {
            Name = name;
            Host = host;

            // Only a ContentControl host gets its content alignment stretched; a ContentPresenter
            // or other host is left as it is.
            if (Host is ContentControl cc)
            {
                cc.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                cc.VerticalContentAlignment = VerticalAlignment.Stretch;
            }
        }

        public void Add(object view)
        {
            if (_views.Contains(view))
            {
                return;
            }

            _views.Add(view);

            // The first view added becomes active and is shown; later adds only enlist the view
            // without displaying it.
            if (ActiveView == null)
            {
                Activate(view);
            }
        }

        public void Remove(object view)
        {
            _views.Remove(view);
            // Removing the active view clears ActiveView but leaves the view as the host's Content
            // until another view is shown.
            if (ActiveView == view)
            {
                ActiveView = null;
            }
        }

        public void Activate(object view)
        {
            // For a new view while nothing is active, Add calls Activate recursively; the inner
            // call finds the view present and shows it, and this outer call then repeats the
            // steps, with SetHostContent finding the same instance already hosted and not clearing
            // it.
            Add(view);
            ActiveView = view;

            // Resolve the view model here if the view has none yet.
            if (view is Control vc && vc.DataContext == null)
            {
                // Only the explicit view-to-view-model map is consulted here, not
                // ViewModelLocator's naming convention; a failed resolve is swallowed and leaves
                // DataContext null.
                var vmType = ViewModelLocationProvider.ResolveViewModelType(view.GetType());
                if (vmType != null)
                {
                    try
                    {
                        var vm = ContainerLocator.Container.Resolve(vmType);
                        vc.DataContext = vm;
                    }
                    catch { }
                }
            }

            // Runs even when the view already had a DataContext, so an existing view model is
            // kept.
            SetHostContent(view);
        }

        public void RequestNavigate(string viewName, Action<NavigationResult> navigationCallback, INavigationParameters parameters)
        {
            Uri uri = new Uri(viewName, UriKind.RelativeOrAbsolute);
            // NavigationService is null in every context built here.
            var navigationContext = new NavigationContext(null!, uri, parameters);

            // viewName must match a name given to RegisterViewWithName exactly; a query string is
            // not split off, so "Home?id=1" is not found.
            Type? viewType = RegionManager.ResolveViewType(viewName);
            if (viewType == null)
            {
                navigationCallback?.Invoke(new NavigationResult(navigationContext,
                    new InvalidOperationException($"View '{viewName}' not registered")));
                return;
            }

            Control? view = ActiveView as Control;
            // Matching is by exact runtime type: navigating to the type already active keeps the
            // same instance and skips OnNavigatedFrom.
            bool sameView = view != null && view.GetType() == viewType;

            if (!sameView)
            {
                // Notify the outgoing view before switching to another one.
                if (ActiveView is Control outgoing && (outgoing.DataContext is INavigationAware outgoingAware))
                {
                    // Exceptions from OnNavigatedFrom are swallowed, so navigation continues.
                    try { outgoingAware.OnNavigatedFrom(navigationContext); }
                    catch { }
                }
            }

            if (!sameView)
            {
                // Find an existing view instance of that type.
                view = _views.OfType<Control>().FirstOrDefault(v => v.GetType() == viewType);
                // A view of this type already in the region is reused with its existing
                // DataContext and state; only when none exists is a new one resolved.
                if (view == null)
                {
                    try
                    {
                        // A resolved object that is not a Control becomes null through the as cast
                        // and is reported below as not instantiable.
                        view = ContainerLocator.Container.Resolve(viewType) as Control;
                    }
                    catch (Exception ex)
                    {
                        // The container error goes to the callback; ActiveView is unchanged,
                        // although OnNavigatedFrom has already run on the outgoing view model.
                        navigationCallback?.Invoke(new NavigationResult(navigationContext, ex));
                        return;
                    }

                    if (view == null)
                    {
                        navigationCallback?.Invoke(new NavigationResult(navigationContext,
                            new InvalidOperationException($"View '{viewName}' could not be instantiated")));
                        return;
                    }
                }

                // Resolve view model if not already done.
                if (view.DataContext == null)
                {
                    // Same map lookup as Activate; doing it here first means Activate's own check
                    // then sees a non-null DataContext and does not resolve again.
                    var vmType = ViewModelLocationProvider.ResolveViewModelType(viewType);
                    if (vmType != null)
                    {
                        try
                        {
                            var vm = ContainerLocator.Container.Resolve(vmType);
                            view.DataContext = vm;
                        }
                        catch { }
                    }
                }

                // Activate adds the view if needed, makes it active and shows it in the host.
                Activate(view);
            }
            else
            {
                // Same view type as the one already active.
                if (!HostContains(view!))
                {
                    // If the host no longer shows the active instance it is reassigned; otherwise
                    // only sizing and layout are refreshed.
                    SetHostContent(view!);
                }
                else
                {
                    // Same instance already hosted; just force a layout pass.
                    RefreshExistingHostContent(view!);
                }
            }

            // Runs on both the new-view and the same-view paths, so navigating again to the active
            // view still delivers OnNavigatedTo with the new parameters.
            if (view!.DataContext is INavigationAware aware)
            {
                try
                {
                    // The result of IsNavigationTarget does not affect the outcome; a throw from
                    // either call is reported as a failure after the view is already shown.
                    aware.IsNavigationTarget(navigationContext);
                    aware.OnNavigatedTo(navigationContext);
                }
                catch (Exception ex)
                {
                    navigationCallback?.Invoke(new NavigationResult(navigationContext, ex));
                    return;
                }
            }

            // Success is reported only after the view is hosted and OnNavigatedTo returned without
            // throwing.
            navigationCallback?.Invoke(new NavigationResult(navigationContext, true));
        }

        /// <summary>
        /// Stretching is applied on every show, overwriting any alignment the view set for itself.
        /// </summary>
        private void SetHostContent(object view)
        {
            if (view is Control control)
            {
                // Ensure content fills the host in both dimensions so views don't
                // collapse to zero height when the host has no explicit size.
                control.HorizontalAlignment = HorizontalAlignment.Stretch;
                control.VerticalAlignment = VerticalAlignment.Stretch;
            }

            switch (Host)
            {
                case ContentControl cc:
                    // When the content is a different object, the host is emptied and a layout
                    // pass is forced, so the old view leaves the tree before the new one is
                    // assigned; the same instance skips this and stays attached.
                    if (cc.Content != null && !ReferenceEquals(cc.Content, view))
                    {
                        cc.Content = null;
                        cc.UpdateLayout();
                    }

                    cc.Content = view;
                    break;
                case ContentPresenter cp:
                    if (cp.Content != null && !ReferenceEquals(cp.Content, view))
                    {
                        cp.Content = null;
                        cp.UpdateLayout();
                    }

                    cp.Content = view;
                    break;
                default:
                    // Other hosts are handled by reflection on a public property named Content;
                    // for a host without one the view is not shown.
                    var prop = Host.GetType().GetProperty("Content");
                    if (prop != null)
                    {
                        var current = prop.GetValue(Host);
                        if (current != null && !ReferenceEquals(current, view))
                        {
                            prop.SetValue(Host, null);
                            (Host as Control)?.UpdateLayout();
                        }

                        prop.SetValue(Host, view);
                    }

                    break;
            }
        }

        /// <summary>
        /// Uses reference comparison, so an equal but distinct object counts as not hosted; the
        /// default branch reads the same reflected Content property as SetHostContent.
        /// </summary>
        private bool HostContains(object view)
        {
            return Host switch
            {
                ContentControl cc => ReferenceEquals(cc.Content, view),
                ContentPresenter cp => ReferenceEquals(cp.Content, view),
                _ => ReferenceEquals(Host.GetType().GetProperty("Content")?.GetValue(Host), view),
            };
        }

        /// <summary>
        /// Used when the active instance is already hosted; nothing is reassigned, only sizing and
        /// layout are refreshed.
        /// </summary>
        private void RefreshExistingHostContent(object view)
        {
            if (!(view is Control control))
            {
                return;
            }

            control.HorizontalAlignment = HorizontalAlignment.Stretch;
            control.VerticalAlignment = VerticalAlignment.Stretch;

            // Matched by simple type name only, so any view class with this name, in any
            // namespace, has its fixed size and size limits cleared.
            if (view.GetType().Name == "MultiInCallScreen")
            {
                // Clear any fixed sizing so the screen measures itself again.
                control.Width = double.NaN;
                control.Height = double.NaN;
                control.MaxWidth = double.PositiveInfinity;
                control.MaxHeight = double.PositiveInfinity;
            }

            // Invalidation runs now and is queued twice more on the UI dispatcher, at Loaded and
            // Render priority, so the view and host are measured again in later passes as well.
            InvalidateHostAndView(control);
            Dispatcher.UIThread.Post(() => InvalidateHostAndView(control), DispatcherPriority.Loaded);
            Dispatcher.UIThread.Post(() => InvalidateHostAndView(control), DispatcherPriority.Render);
        }

        /// <summary>
        /// Marks both the view and the host for a new measure and arrange.
        /// </summary>
        private void InvalidateHostAndView(Control control)
        {
            control.InvalidateMeasure();
            control.InvalidateArrange();

            if (Host is Control hostControl)
            {
                hostControl.InvalidateMeasure();
                hostControl.InvalidateArrange();
            }
        }
    }
}
