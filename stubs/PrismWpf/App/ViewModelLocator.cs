// Stands in for Prism's view model location (Prism.Mvvm.ViewModelLocator, ViewModelLocationProvider,
// Prism.Common.MvvmHelpers): a view gets the view model registered for it, else the one named by the rule
// "…Views.Name" -> "…ViewModels.NameViewModel", built by the container.
using System.Windows;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, AutoWireViewModelChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

        private static void AutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool?)e.NewValue == true && d is FrameworkElement view)
            {
                ViewModelLocationProvider.AutoWireViewModelChanged(view, (v, vm) => ((FrameworkElement)v).DataContext = vm);
            }
        }
    }

    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> _typeByView = new Dictionary<string, Type>();
        private static Func<Type, object> _factory = Activator.CreateInstance;

        public static void SetDefaultViewModelFactory(Func<Type, object> factory) => _factory = factory;

        public static void Register(string viewTypeName, Type viewModelType) => _typeByView[viewTypeName] = viewModelType;

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            var viewType = view.GetType();
            if (!_typeByView.TryGetValue(viewType.ToString(), out var viewModelType))
            {
                var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
                var suffix = name.EndsWith("View") ? "Model" : "ViewModel";
                viewModelType = viewType.Assembly.GetType(name + suffix);
            }
            if (viewModelType != null)
            {
                setDataContextCallback(view, _factory(viewModelType));
            }
        }
    }
}

namespace Prism.Common
{
    public static class MvvmHelpers
    {
        /// <summary>Wires the view model of a view that does not say otherwise.</summary>
        public static void AutowireViewModel(object viewOrViewModel)
        {
            if (viewOrViewModel is FrameworkElement view && Prism.Mvvm.ViewModelLocator.GetAutoWireViewModel(view) == null)
            {
                Prism.Mvvm.ViewModelLocator.SetAutoWireViewModel(view, true);
            }
        }

        /// <summary>The view itself, else its view model, as T; null if neither is.</summary>
        public static T GetImplementerFromViewOrViewModel<T>(object view) where T : class
            => view as T ?? (view as FrameworkElement)?.DataContext as T;

        /// <summary>Runs action on the view and on its view model, where each is a T.</summary>
        public static void ViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
            {
                action(viewAsT);
            }
            if (view is FrameworkElement element && element.DataContext is T viewModelAsT && !ReferenceEquals(view, viewModelAsT))
            {
                action(viewModelAsT);
            }
        }
    }
}
