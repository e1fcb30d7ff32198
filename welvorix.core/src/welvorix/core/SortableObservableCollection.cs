using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;

namespace welvorix.core
{
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public SortableObservableCollection(List<T> list)
            : base(list)
        { }

        public SortableObservableCollection(IEnumerable<T> collection)
            : base(collection)
        { }

        // sorts 
        public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction)
        {
            // Any direction value other than these two leaves the order unchanged.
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

        // sorts
        public void Sort<TKey>(Func<T, TKey> keySelector, System.Collections.Generic.IComparer<TKey> comparer)
        {
            ApplySort(Items.OrderBy(keySelector, comparer));
        }

        // private void which applies the sort internally
        private void ApplySort(IEnumerable<T> sortedItems)
        {
            // The sorted sequence is materialised once, so the key selector is not run again while
            // the items are being moved.
            var sortedItemsList = sortedItems.ToList();

            for (int i = 0; i < sortedItemsList.Count; i++)
            {
                var item = sortedItemsList[i];
                // Each item is moved to its sorted index. Every Move raises its own
                // collection-changed notification, so bound views see individual moves rather than
                // a reset. The search starts at the target index, past the items already placed.
                Move(Items.Skip(i).ToList().IndexOf(item) + i, i);
            }
        }
    }
}
