/*
 * Forwards user input on the favorites list to FavoritesScreenViewModel commands: item taps and
 * list selections go to ItemTapCommand, and search text changes go to FilterChangedCommand. Once
 * loaded, the injected region manager registers the EditContact and DisplayContact views with the
 * MasterDetailView region.
 */
using System;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Prism.Events;
using Prism.Navigation.Regions;
using welvorix.avalonia.Resources.Languages;

using welvorix.core;

namespace welvorix.avalonia;

public partial class FavoritesScreen : UserControl
{
    private IRegionManager? _regionManager;
    
    // The XAML loader needs a public parameterless constructor; the app builds the view through the one below.
    public FavoritesScreen() => InitializeComponent();

    public FavoritesScreen(IRegionManager regionManager, IEventAggregator ea)
    {
        _regionManager = regionManager;
        InitializeComponent();
        // Only this constructor subscribes to Loaded, so the region registration never runs with
        // the null manager that the parameterless constructor leaves.
        this.Loaded += FavoritesScreenTablet_Loaded;
    }

    private void FavoritesScreenTablet_Loaded(object? sender, EventArgs e)
    {
        _regionManager.RegisterViewWithRegion("MasterDetailView", nameof(EditContact)); 
        _regionManager.RegisterViewWithRegion("MasterDetailView", nameof(DisplayContact)); 
    }
    
    private void StackPanelItem_OnTapped(object? sender, TappedEventArgs e)
    {
        var control = (Control)e.Source!;
        // Walks up from the tapped element to the nearest DockPanel or Button; a tap inside a
        // Button stops there and is not forwarded as an item tap.
        while (control is not DockPanel && control is not Button)
        {
            control = (Control)control.Parent!;
        }

        if (control.DataContext is PersonModel cm && control is not Button)
        {
           ((FavoritesScreenViewModel) DataContext!).ItemTapCommand.Execute(cm);
        }
    }

    private void SearchFavorite_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (sender is TextBox)
        {
            ((FavoritesScreenViewModel) DataContext!).FilterChangedCommand.Execute(((TextBox)e.Source!).Text!);
        }
    }

    private void FavouritesList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox l)
        {
            var list = e.AddedItems;
            if (list is { Count: > 0 })
            {
                var item = list[0];
                if (DataContext is FavoritesScreenViewModel ts && item != null)
                {
                    ts.ItemTapCommand.Execute(item);
                }

                // Clearing the selection lets the same item be picked again; the SelectionChanged
                // this raises has no added items, so the Count check skips it.
                l.SelectedItem = null;
            }
        }
    }
}
