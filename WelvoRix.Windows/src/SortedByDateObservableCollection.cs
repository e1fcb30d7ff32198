/*
 * Orders a bound ObservableCollection<CallDetail> by startdate, newest first.
 */
using WelvoRix.Core;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace WelvoRix.Windows
{
    class SortedByDateObservableCollection : BaseValueConverter<SortedByDateObservableCollection>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var cdColl = (ObservableCollection<CallDetail>)value;
            // OrderByDescending returns a deferred IOrderedEnumerable, not a collection. The sort
            // runs when the target enumerates it, and later changes to the source raise no change
            // notifications through it.
            var sortedColl = cdColl.OrderByDescending(x => x.startdate);
            return sortedColl;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
