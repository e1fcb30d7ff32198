/*
 * Hands the item picked in a list box to the view model's transfer command, then clears the pick.
 */
using System;
using Avalonia.Controls;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public partial class SelectTransferDialog : UserControl
{
    public SelectTransferDialog()
    {
        InitializeComponent();
    }
    
    private void SelectDialogCall_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        try
        {
            if (sender is ListBox listBox)
            {
                // A missing or differently typed DataContext throws here, and the catch below
                // ignores it.
                var viewModel = (SelectTransferDialogViewModel)DataContext!;
                viewModel.SelectTransferCommand.Execute((CallCollection)listBox.SelectedItem!);
                // Clearing lets the same item be chosen again.
                listBox.SelectedItem = null;
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }
}
