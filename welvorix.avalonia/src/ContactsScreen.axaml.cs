/*
 * Code-behind for a contacts list view that forwards its UI events to commands on the
 * ContactsScreenViewModel held in DataContext. Item taps, item button clicks and list selections
 * all pass the contact to ItemTapCommand. Search text goes to FilterChangedCommand and the group
 * choice to GroupChangedCommand. When the view loads through the injecting constructor, two named
 * views are registered into the "MasterDetailView" region.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Prism.Navigation.Regions;
using welvorix.core;

namespace welvorix.avalonia;

public partial class ContactsScreen : UserControl
{
    /// <summary>
    /// This is set only by the injecting constructor; the parameterless one never subscribes
    /// Loaded, so this field is not read in that case.
    /// </summary>
    private IRegionManager _regionManager;
    // The XAML loader needs a public parameterless constructor; the app builds the view through the one below.
    public ContactsScreen() => InitializeComponent();

    public ContactsScreen(IRegionManager regionManager)
    {
        _regionManager = regionManager;
        InitializeComponent();
        this.Loaded += ContactsScreen_Loaded;
        

    }

    private void ContactsScreen_Loaded(object? sender, EventArgs e)
    {
        // Unsubscribing first makes the registration run once, even if the control is loaded
        // again.
        this.Loaded -= ContactsScreen_Loaded;
        //NOTE: views have to get registered to show up in the detail region
        //once EditContact is displayed once it will show up even when the
        //user resizes the screen and MasterDetailView switches to single view mode
        _regionManager.RegisterViewWithRegion("MasterDetailView", "EditContact");
        _regionManager.RegisterViewWithRegion("MasterDetailView", "DisplayContact");
    }
    
    private void ContactItem_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        var border = sender as DockPanel;
        border.Background = Brushes.WhiteSmoke;
    }

    private void ContactItem_OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        var border = sender as DockPanel;
        border.Background = Brushes.Transparent;
    }

    private void ContactItem_Tapped(object? sender, TappedEventArgs e)
    {
        var control = sender as DockPanel;
        // The item's DataContext is passed to the command untyped, unlike the button handler,
        // which requires a PersonModel.
        var person = control.DataContext;
        if (DataContext is ContactsScreenViewModel viewModel)
        {
            viewModel.ItemTapCommand?.Execute(person);
        }
    }

    private void ContactItemButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (sender is not Button button)
            return;

        if (button.DataContext is not PersonModel person)
            return;

        if (DataContext is not ContactsScreenViewModel vm)
            return;

        vm.ItemTapCommand?.Execute(person);
    }

    private void ContactItem_Holding(object? sender, Avalonia.Input.HoldingRoutedEventArgs e)
    {
        if (sender is Control control)
        {
            // A long press opens the flyout attached to the pressed control.
            Avalonia.Controls.Primitives.FlyoutBase.ShowAttachedFlyout(control);
        }
    }

    private void SearchContact_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (sender is TextBox txtSearch)
        {
            // The full current text is read from the event source and forwarded on every change.
            var filter = ((e.Source as TextBox).Text);
            ((DataContext as ContactsScreenViewModel)!).FilterChangedCommand.Execute(filter);
        }
    }

    private void SelectGroup_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox cb)
        {
            // A cleared selection or a non-Group item gives null, which reaches the command
            // unchanged.
            var group = cb.SelectedItem as Group;
           ((DataContext as ContactsScreenViewModel)!).GroupChangedCommand.Execute(group);
        }
    }

    private void ContactsList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is not ListBox listbox)
            return;

        // Setting SelectedItem to null below raises this event again with no added items, so that
        // second pass does nothing.
        if (e.AddedItems is { Count: > 0 } && e.AddedItems[0] is { } person)
        {
            if (DataContext is ContactsScreenViewModel viewModel)
            {
                viewModel.ItemTapCommand?.Execute(person);
            }

            // Clear selection so the same item can be tapped again
            listbox.SelectedItem = null;
        }
    }
    
}
