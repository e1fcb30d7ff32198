/*
 * Code-behind for a tablet contacts screen. On first load it attaches a detail region to the
 * injected region manager. After that, taps and list selections on contacts go to the view model's
 * ItemTapCommand, while search text and group choices go to its filter and group commands. Two
 * time windows guard navigation: a right press on the list blocks it for 750 ms, and
 * NavigateContact drops a repeat of the same contact within 250 ms, so a tap and a selection
 * change for one item do not both navigate. Hover handlers show and hide each row's button panel.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Platform;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using welvorix.core;

namespace welvorix.avalonia;

public partial class ContactsScreenTablet : UserControl
{
    private IRegionManager _regionManager;
    /// <summary>
    /// Together with _lastNavigatedContact, this lets NavigateContact ignore a second request for
    /// the same object; MinValue means nothing has been navigated yet.
    /// </summary>
    private DateTime _lastContactNavigationAt = DateTime.MinValue;
    private object? _lastNavigatedContact;
    /// <summary>
    /// A right press on the list pushes this 750 ms ahead, and until then taps and selections are
    /// swallowed.
    /// </summary>
    private DateTime _suppressContactNavigationUntil = DateTime.MinValue;

    public ContactsScreenTablet(IRegionManager regionManager, IEventAggregator ea)
    {
        InitializeComponent();
        _regionManager = regionManager;
        this.Loaded += ContactsScreenTablet_Loaded;
        
        // UIThread delivery is needed because UpdateViewMode changes the grid layout.
        ea.GetEvent<ViewModeNotification>().Subscribe(UpdateViewMode, ThreadOption.UIThread);
    }
    
    private void UpdateViewMode(string mode)
    {
        ViewModeChange.HandleViewMode(ContactsScreenTabletGrid, mode);
    }

    private void ContactsScreenTablet_Loaded(object? sender, EventArgs e)
    {
        // Unsubscribing makes the region setup and handler registration run only once, even if the
        // control is loaded again.
        this.Loaded -= ContactsScreenTablet_Loaded;
        RegionManager.SetRegionManager(ContactDetailView, _regionManager);
        RegionManager.SetRegionName(ContactDetailView, "ContactDetailView");
        
        _regionManager.RegisterViewWithRegion("ContactDetailView", "ContactsDetailTablet");
        _regionManager.RegisterViewWithRegion("ContactDetailView", "EditContactTablet");
        _regionManager.RegisterViewWithRegion("ContactDetailView", "DisplayContactTablet");
        _regionManager.RegisterViewWithRegion("ContactDetailView", "AddXmppBuddyDialog");
        _regionManager.RegisterViewWithRegion("ContactDetailView", "AddSipBuddyDialog");

        // Tunnel routing with handledEventsToo sees the right press before items can handle it, so
        // the suppression window is set even when an item marks the event handled.
        ContactsList.AddHandler(
            InputElement.PointerPressedEvent,
            ContactsList_OnPointerPressed,
            RoutingStrategies.Tunnel,
            handledEventsToo: true);
    }
    
    private void StackPanelItem_OnTapped(object? sender, Avalonia.Input.TappedEventArgs e)
    {
        if (ShouldSuppressContactNavigation())
        {
            e.Handled = true;
            return;
        }

        if (e.Source is Control control)
        {
            // Climbs the parent chain until it reaches a DockPanel, a Button or the top of the
            // chain; reaching a Button means the tap belongs to that button, so the row does not
            // navigate.
            while (control is not (null or DockPanel or Button))
            {
                if (control.Parent is not Control parent)
                    break;
                control = parent;
            }

            if (control is Button)
                return;
        }

        if (sender is Control panel && panel.DataContext is PersonModel person)
        {
            NavigateContact(person);
            e.Handled = true;
        }
    }
    
    private void SearchContact_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (sender is TextBox)
        {
            var viewModel = (ContactsScreenViewModel)DataContext;
            viewModel.FilterChangedCommand.Execute(((TextBox)e.Source!).Text);
        }
    }
    
    private void SelectGroup_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox comboBox)
        {
            var viewModel = (ContactsScreenViewModel)DataContext;
            
            if (comboBox.SelectedItem != null)
            {
                viewModel.GroupChangedCommand.Execute((Group)comboBox.SelectedItem);
            }
        }
    }
    
    private void ContactsList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox list)
        {
            var added = e.AddedItems;
            if (added != null && added.Count > 0)
            {
                if (ShouldSuppressContactNavigation())
                {
                    // Clearing the selection lets the same contact raise SelectionChanged again
                    // later.
                    list.SelectedItem = null;
                    return;
                }

                var item = added[0];
                if (item != null)
                {
                    NavigateContact(item);
                }
                list.SelectedItem = null;
            }
        }
    }

    private void ContactsList_OnPointerPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
    {
        var properties = e.GetCurrentPoint(sender as Control).Properties;
        if (properties.IsRightButtonPressed)
        {
            // Example: after a right press at t, a tap at t+500 ms is ignored, while one at t+800
            // ms navigates.
            _suppressContactNavigationUntil = DateTime.UtcNow.AddMilliseconds(750);
        }
    }

    private bool ShouldSuppressContactNavigation()
    {
        return DateTime.UtcNow <= _suppressContactNavigationUntil;
    }

    private void NavigateContact(object person)
    {
        var now = DateTime.UtcNow;
        // Uses reference equality, so only the same instance counts; for example, the same contact
        // at t and t+100 ms runs once, while t+300 ms or a different contact runs again.
        if (ReferenceEquals(person, _lastNavigatedContact) &&
            (now - _lastContactNavigationAt).TotalMilliseconds < 250)
        {
            return;
        }

        _lastNavigatedContact = person;
        _lastContactNavigationAt = now;
        var viewModel = (ContactsScreenViewModel)DataContext;
        viewModel.ItemTapCommand.Execute(person);
    }
    
    private void DockPanel_PointerEntered(object? sender, Avalonia.Input.PointerEventArgs e)
    {
        var viewModel = (ContactsScreenViewModel)DataContext;
        viewModel.IsPointerOverButtonPanel = true;
        
        var border = (Border)sender!;
        var dockPanel = (DockPanel)border.Child!;
        // Expects the Border's child to be a DockPanel whose second child is the button
        // StackPanel; any other layout makes these casts throw.
        var stackPanel = (StackPanel)dockPanel.Children[1];
        stackPanel.IsVisible = true;
    }
    
    private void DockPanel_PointerExited_1(object? sender, Avalonia.Input.PointerEventArgs e)
    {
        var viewModel = (ContactsScreenViewModel)DataContext;
        // Reverses DockPanel_PointerEntered, clearing the flag and hiding the same button panel.
        viewModel.IsPointerOverButtonPanel = false;
        
        var border = (Border)sender!;
        var dockPanel = (DockPanel)border.Child!;
        var stackPanel = (StackPanel)dockPanel.Children[1];
        stackPanel.IsVisible = false;
    }
}
