/*
 * Picks a conversation icon from the size of a recipient list, looking it up in the running
 * application's resources; it never writes back to the source.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// Single-person icon for a null list or one recipient; the team icon from two recipients up.
/// </summary>
public class MessageIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value of any other type, not just null, also gets the single-person icon.
        var lst = value as ObservableCollection<TextMessageNumberDetail>;
        if (lst == null)
        {
            // With no current application this returns null and no icon shows.
            return Application.Current?.FindResource("person_regular");
        }

        if (lst.Count <= 1)
        {
            return Application.Current?.FindResource("person_regular");
        }
        else
        {
            return Application.Current?.FindResource("people_team_regular");
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // This leaves the bound source unchanged.
        return BindingOperations.DoNothing;
    }
}
