/*
 * Adds ToObservableCollection to any sequence, enumerating it once into a new ObservableCollection
 * so the results can be bound and watched for changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WelvoRix.Core
{
    public static class LinqExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> _LinqResult)
        {
            return new ObservableCollection<T>(_LinqResult);
        }
    }
}
