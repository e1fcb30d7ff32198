/*
 * Code-behind that loads its XAML layout and passes a picked CallCollection to the
 * InCallScreenViewModel's SelectCallCommand.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using welvorix.services.interfaces;

namespace welvorix.avalonia;
using System;

public partial class MultiCallList : UserControl
{
    public MultiCallList()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void SelectCall_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        try
        {
            if (sender is ListBox box && box.SelectedItem is CallCollection cc)
            {
                ((InCallScreenViewModel)DataContext!).SelectCallCommand.Execute(cc);
                // Clearing the selection lets the same call be picked again; the resulting
                // null-selection event fails the type check and does nothing.
                box.SelectedItem = null;
            }
        }
        catch (Exception)
        {
        }
    }
}
