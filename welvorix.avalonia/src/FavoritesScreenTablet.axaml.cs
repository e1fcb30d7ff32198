/*
 * Code-behind for a tablet favorites view that forwards taps, list selections and search text to
 * the view model's commands, and shows or hides a row's button panel on pointer hover. The detail
 * area is attached to Prism's region manager only after the control has loaded, when three views
 * are registered into that region. View-mode notifications are applied to the favorites grid. The
 * handlers cast the DataContext to FavoritesScreenViewModel.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Prism.Events;
using Prism.Navigation.Regions;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;

namespace welvorix.avalonia;

public partial class FavoritesScreenTablet : UserControl
{
    /// <summary>
    /// Null when the parameterless constructor is used; only the injecting constructor hooks up the
    /// Loaded handler that dereferences it.
    /// </summary>
    IRegionManager? _regionManager;

    // The XAML loader needs a public parameterless constructor; the app builds the view through the one below.
    public FavoritesScreenTablet() => InitializeComponent();

    public FavoritesScreenTablet(IRegionManager regionManager, IEventAggregator ea)
    {
        _regionManager = regionManager;
        InitializeComponent();
        Loaded += FavoritesScreenTablet_Loaded;
        // ThreadOption.UIThread makes Prism deliver the notification on the UI thread, so the
        // handler can change the grid directly.
        ea.GetEvent<ViewModeNotification>().Subscribe(UpdateViewMode, ThreadOption.UIThread);
    }

    private void UpdateViewMode(string mode)
    {
        ViewModeChange.HandleViewMode(FavoritesGrid, mode);
    }

    private void FavoritesScreenTablet_Loaded(object? sender, EventArgs e)
    {
        // Unhooked first, so loading the control again does not register the same views into the
        // region a second time.
        Loaded -= FavoritesScreenTablet_Loaded;
        // The manager and region name go on the control before registration, since the
        // registrations below target the region by the name "FavoritesDetailView".
        RegionManager.SetRegionManager(FavoritesDetailView, _regionManager);
        RegionManager.SetRegionName(FavoritesDetailView, "FavoritesDetailView");

        _regionManager!.RegisterViewWithRegion("FavoritesDetailView", "ContactsDetailTablet");
        _regionManager!.RegisterViewWithRegion("FavoritesDetailView", nameof(EditContactTablet));
        _regionManager!.RegisterViewWithRegion("FavoritesDetailView", nameof(DisplayContactTablet));
    }
    
    private void StackPanelItem_OnTapped(object? sender, TappedEventArgs e)
    {
        Control? src = e.Source as Control;
        // Walks up from the tapped element to the nearest DockPanel row or Button; a tap inside a
        // button stops there and is skipped below, so pressing a button does not also open the
        // contact.
        while (true)
        {
            if (src is DockPanel || src is Button)
                break;

            src = (Control?)src!.Parent;
            
        }

        if (src?.DataContext is PersonModel && !(src is Button))
        {
            var item = (PersonModel)src.DataContext;
            ((FavoritesScreenViewModel)DataContext!).ItemTapCommand.Execute(item);
        }
    }
    
    private void SearchFavorite_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (sender is TextBox tb)
        {
            ((FavoritesScreenViewModel)DataContext!).FilterChangedCommand.Execute(tb.Text);
        }
    }

    private void FavouritesList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox lb)
        {
            var added = e.AddedItems;
            // Only the first added item is passed to the command.
            if (added != null && added.Count > 0)
            {
                var p = added[0];
                var vm = DataContext as FavoritesScreenViewModel;
                if (vm != null && p != null)
                {
                    vm.ItemTapCommand.Execute(p);
                }
                // clear selection so repeated selection triggers again
                lb.SelectedItem = null;
            }
        }
    }
    
    /// <summary>
    /// Expects sender to be a Border whose DockPanel child holds the button StackPanel as its
    /// second child; a different layout makes these casts throw.
    /// </summary>
    private void DockPanel_PointerEntered(object? sender, PointerEventArgs e)
    {
        ((FavoritesScreenViewModel)DataContext!).IsPointerOverButtonPanel = true;
        ((StackPanel)((DockPanel)((Border)sender!).Child!).Children[1]).IsVisible = true;
    }

    /// <summary>
    /// Reverses the entered handler: clears the flag and hides the same panel.
    /// </summary>
    private void DockPanel_PointerExited_1(object? sender, PointerEventArgs e)
    {
        ((FavoritesScreenViewModel)DataContext!).IsPointerOverButtonPanel = false;
        ((StackPanel)((DockPanel)((Border)sender!).Child!).Children[1]).IsVisible = false;
    }
}
