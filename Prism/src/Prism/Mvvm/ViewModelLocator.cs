/*
 * Attached AutoWireViewModel property that gives a control a DataContext when the property is set
 * to true. The view model type comes from ViewModelLocationProvider or, failing that, from naming
 * conventions, and the instance is resolved from the container. The static constructor subscribes
 * the change handler once, so every later change of the property on any control passes through
 * OnAutoWireChanged.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Prism.Ioc;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        /// <summary>
        /// Default is false and the value is not inherited, so only controls that set it themselves
        /// are wired.
        /// </summary>
        public static readonly AttachedProperty<bool> AutoWireViewModelProperty =
            AvaloniaProperty.RegisterAttached<Control, bool>(
                "AutoWireViewModel",
                typeof(ViewModelLocator),
                false,
                false);

        static ViewModelLocator()
        {
            // Runs before the first use of any member of this class, including the property field,
            // so the handler is attached before any value can change.
            AutoWireViewModelProperty.Changed.Subscribe(new AutoWireObserver(OnAutoWireChanged));
        }

        public static bool GetAutoWireViewModel(Control control) => control.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(Control control, bool value) => control.SetValue(AutoWireViewModelProperty, value);

        private static void OnAutoWireChanged(AvaloniaPropertyChangedEventArgs<bool> e)
        {
            // Only a change to true triggers wiring; setting false leaves the current DataContext
            // in place.
            if (e.NewValue.GetValueOrDefault() && e.Sender is Control control)
            {
                TrySetDataContext(control);
            }
        }

        private static void TrySetDataContext(Control control)
        {
            var viewType = control.GetType();
            // The existing-DataContext check below applies only to explicitly registered types; a
            // type found by convention is resolved and assigned again even if the control already
            // has one of that type.
            var vmType = ViewModelLocationProvider.ResolveViewModelType(viewType);
            
            // If we already have a matching DataContext, don't re-resolve (it would IoC-create a new instance).
            if (vmType != null && control.DataContext != null && vmType.IsInstanceOfType(control.DataContext))
            {
                return;
            }

            // Fallback to naming convention.
            if (vmType == null)
            {
                var viewFullName = viewType.FullName;
                if (viewFullName != null)
                {
                    // Convention example: for view App.Views.Shell it tries
                    // App.Views.ShellViewModel, then, because the name contains .Views.,
                    // App.ViewModels.ShellViewModel and then App.ViewModels.ShellModel. Only the
                    // view's own assembly is searched.
                    var candidate = viewType.Assembly.GetType(viewFullName + "ViewModel");
                    if (candidate == null && viewFullName.Contains(".Views."))
                    {
                        string namespaceVariant = viewFullName.Replace(".Views.", ".ViewModels.");
                        candidate = viewType.Assembly.GetType(namespaceVariant + "ViewModel") ??
                                    viewType.Assembly.GetType(namespaceVariant + "Model");
                    }
                    
                    if (candidate != null && candidate != viewType)
                    {
                        vmType = candidate;
                    }
                }
            }

            // With no mapping and no convention match, the control keeps whatever DataContext it
            // has.
            if (vmType == null) return;

            try
            {
                // A failed resolve is swallowed and leaves DataContext unchanged.
                var viewModel = ContainerLocator.Container.Resolve(vmType);
                control.DataContext = viewModel;
            }
            catch
            {
                // Ignore resolution failures; the hosting region resolves the view model later.
            }
        }
    }
}
