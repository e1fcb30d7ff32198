/*
 * Code-behind for the recents screen: it loads its XAML, registers the RecentsDetail view on first
 * load, and passes the search text, list selection and call-type choice to commands on a
 * DataContext that must be a RecentsScreenViewModel.
 */
using System;
using Avalonia.Interactivity;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Prism.Navigation.Regions;
using welvorix.core;

namespace welvorix.avalonia;

public partial class RecentsScreen : UserControl
{
    private IRegionManager _regionManager;
    
    /// <summary>
    /// The region manager is kept only for the one-time registration in the Loaded handler.
    /// </summary>
    public RecentsScreen(IRegionManager regionManager)
    {
        _regionManager = regionManager;
        InitializeComponent();
        Loaded += RecentsScreen_Loaded;
    }
    
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void RecentsScreen_Loaded(object? sender, EventArgs e)
    {
        // Runs on the first Loaded event, so RecentsDetail is registered with the MasterDetailView
        // region only after this screen is in the visual tree.
        Loaded -= RecentsScreen_Loaded;
        _regionManager.RegisterViewWithRegion("MasterDetailView", "RecentsDetail");
    }
    
    private void SearchContact_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (sender is TextBox)
            ((RecentsScreenViewModel)DataContext!).FilterChangedCommand.Execute(((TextBox)e.Source!).Text);
    }
    
    /// <summary>
    /// If a selection change only removes items, it is ignored; otherwise only the first added
    /// CallSummary is passed to ItemTapCommand.
    /// </summary>
    private void InputElement_OnTapped(object? sender, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.Count>0) {
            CallSummary summary = (CallSummary)e.AddedItems[0]!;
            ((RecentsScreenViewModel)DataContext!).ItemTapCommand.Execute(summary);
        }
    }
    
    private void SelectingItemsControl_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // The combo box's selected item is cast to DisplayRecentsOptions and sent as the new
        // call-type filter.
        if (sender is ComboBox cb)
            ((RecentsScreenViewModel)DataContext!).CallTypeChangedCommand.Execute((DisplayRecentsOptions)cb.SelectedItem!);
    }
}
