/*
 * Observable collection that sorts in place by moving items, so listeners get move notifications
 * instead of a rebuilt collection. Both Sort overloads build a LINQ ordering and hand it to
 * ApplySort.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace WelvoRix.Core;

public class SortableObservableCollection<T> : ObservableCollection<T>
{
    public SortableObservableCollection(List<T> list) : base(list) { }

    public SortableObservableCollection(IEnumerable<T> collection) : base(collection) { }

    /// <summary>
    /// A direction other than Ascending or Descending matches no case and leaves the order
    /// unchanged.
    /// </summary>
    public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction)
    {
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
        ApplySort(Items.OrderBy(keySelector, comparer));
    }

    private void ApplySort(IEnumerable<T> sortedItems)
    {
        // The ordering is copied before any Move, because OrderBy reads Items lazily and Items
        // changes below.
        var sortedItemsList = sortedItems.ToList();

        for (var i = 0; i < sortedItemsList.Count; i++)
        {
            // Slots before i already hold their sorted items, so the item is searched from i on;
            // this keeps duplicate or equal-comparing items in separate slots.
            var item = sortedItemsList[i];
            var oldIndex = i;
            // Example: [c,a,b] to [a,b,c]: i=0 finds a at 1, Move(1,0) gives [a,c,b]; i=1 finds b
            // at 2, giving [a,b,c].
            while (!EqualityComparer<T>.Default.Equals(Items[oldIndex], item))
            {
                oldIndex++;
            }
            Move(oldIndex, i);
        }
    }
}
