using System.ComponentModel;
using System.Collections.ObjectModel;

namespace WelvoRix.Core;

/// <summary>
/// ObservableCollection that reorders itself with Move, raising move notifications instead of a
/// reset.
/// </summary>
public class SortableObservableCollection<T> : ObservableCollection<T>
{
    public SortableObservableCollection(List<T> list) : base(list) { }

    public SortableObservableCollection(IEnumerable<T> collection) : base(collection) { }

    public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction)
    {
        // Any direction value other than the two handled is ignored and the order is left
        // unchanged.
        switch (direction)
        {
            case ListSortDirection.Ascending:
                {
                    ApplySort(Items.OrderBy(keySelector));
                    break;
                }
            case ListSortDirection.Descending:
                {
                    ApplySort(Items.OrderByDescending(keySelector));
                    break;
                }
        }
    }

    public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
    {
        // The comparer sorts ascending only; for descending, reverse it.
        ApplySort(Items.OrderBy(keySelector, comparer));
    }

    private void ApplySort(IEnumerable<T> sortedItems)
    {
        // Materialized first, because Move changes Items while the query is still reading it
        // lazily.
        var sortedItemsList = sortedItems.ToList();

        foreach (var item in sortedItemsList)
        {
            // IndexOf finds the first equal item, so with duplicate or equal-comparing items
            // several entries map to one slot and the final order may not match the sort.
            Move(IndexOf(item), sortedItemsList.IndexOf(item));
        }
    }
}
