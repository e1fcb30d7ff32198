/*
 * Code-behind for a user control that lists calls: picking an entry passes it to the DataContext's
 * split-call command, then clears the selection so that the same entry can be picked again.
 */
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Layout;
using Avalonia;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;
using welvorix.business;
using System;
using Avalonia.Data.Converters;
using welvorix.services;
using System.Drawing.Drawing2D;
using Avalonia.Animation.Easings;
using Avalonia.Collections;


namespace welvorix.avalonia;


public partial class MultiSplitList : UserControl
{


    public MultiSplitList()
    {
        InitializeComponent();
       

    }

    /// <summary>
    /// The DataContext must be a MultiSplitViewModel, or the cast throws inside the try.
    /// </summary>
    private void SelectSplitCall_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        try
        {
            // Clearing SelectedItem below raises this handler again with nothing selected, so the
            // command can also receive null.
            if (sender is ListBox lb)
            {
                ((MultiSplitViewModel)DataContext).SplitCallCommand.Execute((CallDisplayInfo)lb.SelectedItem);

                // without this line, this event fires again if you move the selection back away and then back to it again!
                lb.SelectedItem = null;
            }
        }
        catch (Exception)
        {
        }
    }
}
