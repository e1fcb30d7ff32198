/*
 * Builds the list of in-call options for one call group by starting from every MultiIncallOption
 * value and removing the ones that do not apply. values[0] is the CallCollection; values[1] is
 * only checked for being non-null.
 */
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace welvorix.avalonia;

public class MoreOptionsVisibilityConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        var theCollection = values[0] as CallCollection;

        if (theCollection != null && values[1] != null)
        {
            var callControl = ContainerLocator.Container.Resolve<ICallControl>();

            // A new collection is built on each conversion, so removing options never affects
            // other groups.
            ObservableCollection<MultiIncallOption> mcOptions = Enum.GetValues(typeof(MultiIncallOption))
                .Cast<MultiIncallOption>().ToObservableCollection();

            // Outside the MULTIINCALL state, MergeCalls, Single, Cancel and InviteConference are
            // all removed.
            if (theCollection.State != CallDisplayState.MULTIINCALL)
            {
                mcOptions.Remove(MultiIncallOption.MergeCalls); // can't merge if not in multicall state
                mcOptions.Remove(MultiIncallOption.Single);
                mcOptions.Remove(MultiIncallOption.Cancel);
                mcOptions.Remove(MultiIncallOption.InviteConference);
            }

            // Example: with only one displayed call, or a group that already holds two calls,
            // InviteConference is removed even in the MULTIINCALL state.
            if (callControl.CallDisplayList.Count <= 1 || theCollection.CallList.Count > 1) // can't conference if a call already being conferenced
            {
                mcOptions.Remove(MultiIncallOption.InviteConference);
            }

            return mcOptions;
        }
        else
        {
            return BindingOperations.DoNothing;
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
