/*
 * Static map from view type to view model type, filled by Register and read by ViewModelLocator
 * and the region code. A second Register for the same view replaces the earlier mapping.
 */
using System;
using System.Collections.Generic;

namespace Prism.Mvvm
{
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> _viewToVm = new Dictionary<Type, Type>();

        public static void Register<TView, TVM>()
        {
            _viewToVm[typeof(TView)] = typeof(TVM);
        }

        public static Type? ResolveViewModelType(Type viewType)
        {
            return _viewToVm.TryGetValue(viewType, out var vmType) ? vmType : null;
        }
    }
}
