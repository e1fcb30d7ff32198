/*
 * Code-behind for a tablet recents view. It sets up a Prism region for the detail pane once the
 * control loads, and listens for view-mode notifications on the UI thread to adjust the grid
 * layout. It forwards user input to the RecentsScreenViewModel held in DataContext: text changes,
 * left-button presses on items and combo box selections each execute a view-model command. Item
 * presses go through NavigateSummary, which drops a repeat press on the same summary object within
 * 250 ms. The handlers assume DataContext is already a RecentsScreenViewModel.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Prism.Navigation.Regions;
using Prism.Events;
using welvorix.core;

namespace welvorix.avalonia;

public partial class RecentsScreenTablet : UserControl
{
    private IRegionManager _regionManager;
    /// <summary>
    /// Remembers the last summary sent to ItemTapCommand. It is compared by reference, so an equal
    /// but distinct object does not count as a repeat.
    /// </summary>
    private CallSummary? _lastNavigatedSummary = null;

    // The XAML loader needs a public parameterless constructor; the app builds the view through the one below.
    public RecentsScreenTablet() => InitializeComponent();

    public RecentsScreenTablet(IRegionManager regionManager, IEventAggregator ea)
    {
        _regionManager = regionManager;
        InitializeComponent();

        this.Loaded += RecentsScreenTablet_Loaded;

        ea.GetEvent<ViewModeNotification>().Subscribe(UpdateViewMode, ThreadOption.UIThread);
    }

    private void UpdateViewMode(string mode)
    {
        ViewModeChange.HandleViewMode(RecentsScreenGrid, mode);
    }

    private void RecentsScreenTablet_Loaded(object? sender, EventArgs e)
    {
        // Unsubscribing first makes the region setup run only on the first Loaded event.
        this.Loaded -= RecentsScreenTablet_Loaded;
        RegionManager.SetRegionManager(RecentsDetailView, _regionManager);
        RegionManager.SetRegionName(RecentsDetailView, "RecentsDetailView");

        // These registrations use the same region name that was just attached to
        // RecentsDetailView.
        _regionManager.RegisterViewWithRegion("RecentsDetailView", "RecentsDetailEmpty");
        _regionManager.RegisterViewWithRegion("RecentsDetailView", "RecentsDetailTablet");
    }

    private void SearchContact_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (sender is TextBox filterTextBox)
        {
            // Execute filtering logic via the ViewModel
            if (((RecentsScreenViewModel) DataContext!).FilterChangedCommand is var filterChangedCommand)
            {
                filterChangedCommand.Execute(((TextBox) e.Source!).Text);
            }
        }
    }

    private void RecentsItem_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        var properties = e.GetCurrentPoint((Control? )sender).Properties;

        // Other buttons fall through without marking the event handled.
        if (!properties.IsLeftButtonPressed)
        {
            return;
        }

        if (sender is Control { DataContext: CallSummary summary })
        {
            NavigateSummary(summary);
            e.Handled = true;
        }
    }

    private DateTime _lastSummaryNavigationAt = DateTime.MinValue;

    private void NavigateSummary(CallSummary summary)
    {
        // Ignore a repeated navigation to the same summary
        // that arrives within a few milliseconds of the previous one
        var nowUtc = DateTime.UtcNow;

        if (ReferenceEquals(summary, _lastNavigatedSummary))
        {
            // For example, presses on one summary at 0 ms and 100 ms give 100 < 250, so the second
            // is ignored, while a press at 300 ms passes.
            if ((nowUtc - _lastSummaryNavigationAt).TotalMilliseconds < 250)
            {
                return;
            }
        }

        // The timestamp changes only for accepted presses, so the 250 ms window counts from the
        // last navigation that went through.
        _lastNavigatedSummary = summary;
        _lastSummaryNavigationAt = nowUtc;
        ((RecentsScreenViewModel)DataContext!).ItemTapCommand.Execute(summary);
    }

    private void SelectingItemsControl_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox comboBox)
        {
            ((RecentsScreenViewModel)DataContext!).CallTypeChangedCommand.Execute((DisplayRecentsOptions)comboBox.SelectedItem!);
        }
    }
}
