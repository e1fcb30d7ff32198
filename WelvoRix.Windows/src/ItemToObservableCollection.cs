/*
 * Wraps a single CallDetail in a new ObservableCollection holding just that item.
 */
using WelvoRix.Core;
using System;
using System.Collections.ObjectModel;
using System.Globalization;

namespace WelvoRix.Windows
{
    public class ItemToObservableCollection : BaseValueConverter<ItemToObservableCollection>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            CallDetail voiceDetail = (CallDetail)value;
            // A fresh collection is built on every conversion, so anything later added to it is
            // not kept between evaluations or shared with another list.
            ObservableCollection<CallDetail> callDetails = new ObservableCollection<CallDetail>();
            callDetails.Add(voiceDetail);

            return callDetails;


        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
