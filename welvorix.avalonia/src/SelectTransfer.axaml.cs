/*
 * Turns a click in the transfer call list into the view model's transfer command with the chosen
 * call, then clears the selection; any exception is caught and ignored.
 */
using Avalonia.Controls;
using System;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public partial class SelectTransfer : UserControl
{
    public SelectTransfer()
    {
        InitializeComponent();
    }

    private void SelectCall_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        try
        {
            if (sender is ListBox transferCallList)
            {
                ((SelectTransferViewModel)DataContext)!.SelectTransferCommand.Execute((CallCollection) transferCallList.SelectedItem);
                // Clearing the selection lets the same call be picked again later.
                transferCallList.SelectedItem = null;
            }
        }
        catch (Exception)
        {
        }
    }
}
