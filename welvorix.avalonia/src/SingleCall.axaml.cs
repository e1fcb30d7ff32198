/*
 * Shows or hides the control named "FadingGrid" depending on whether the view model holds exactly
 * one call whose CallList has at most one entry. One InCallScreenViewModel is tracked at a time:
 * it is attached on load and on data context change, and detached on leaving the visual tree.
 * While attached, the control listens to the view model's PropertyChanged and its Calls
 * collection's CollectionChanged. Each relevant event leads to a visibility recompute, mostly
 * posted to the UI dispatcher at Loaded priority.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Avalonia.Threading;

namespace welvorix.avalonia;
public partial class SingleCall : UserControl
{
    /// <summary>
    /// View model whose events are currently subscribed; only AttachViewModel changes it, so
    /// subscriptions stay paired with it.
    /// </summary>
    private InCallScreenViewModel? _vm;
    /// <summary>
    /// Kept apart from _vm.Calls so the handler can be removed from the same instance after the
    /// view model replaces Calls.
    /// </summary>
    private INotifyCollectionChanged? _calls;
    /// <summary>
    /// Looked up by name on every access; null when no control with that name is found, which
    /// UpdateSingleCallVisibility tolerates.
    /// </summary>
    private Control? FadingGrid => this.FindControl<Control>("FadingGrid");

    public SingleCall()
    {
        Console.WriteLine("SingleCall Constructor");
        PopulateLayout();
        Loaded += SingleCall_Loaded;
        DetachedFromVisualTree += SingleCall_DetachedFromVisualTree;
        DataContextChanged += SingleCall_DataContextChanged;
    }

    private void SingleCall_Loaded(object? sender, RoutedEventArgs e)
    {
        AttachViewModel(DataContext as InCallScreenViewModel);
        // Posted at Loaded priority rather than called directly, so the recompute runs later
        // through the dispatcher instead of inside the Loaded handler.
        Dispatcher.UIThread.Post(UpdateSingleCallVisibility, DispatcherPriority.Loaded);
    }

    private void SingleCall_DataContextChanged(object? sender, EventArgs e)
    {
        AttachViewModel(DataContext as InCallScreenViewModel);
        UpdateSingleCallVisibility();
    }

    private void SingleCall_DetachedFromVisualTree(object? sender, Avalonia.VisualTreeAttachmentEventArgs e)
    {
        AttachViewModel(null);
    }

    private void AttachViewModel(InCallScreenViewModel? vm)
    {
        // Loaded and DataContextChanged can both deliver the same instance; returning early keeps
        // handlers from being added twice.
        if (ReferenceEquals(_vm, vm))
            return;

        if (_vm != null)
        {
            _vm.PropertyChanged -= ViewModel_PropertyChanged;
            // Unsubscribes from the old view model's collection before _vm is switched.
            SetCalls(null);
        }

        _vm = vm;

        if (_vm != null)
        {
            _vm.PropertyChanged += ViewModel_PropertyChanged;
            SetCalls(_vm.Calls as INotifyCollectionChanged);
        }
    }

    private void SetCalls(INotifyCollectionChanged? calls)
    {
        if (_calls != null)
            _calls.CollectionChanged -= Calls_CollectionChanged;
        _calls = calls;
        if (_calls != null)
            _calls.CollectionChanged += Calls_CollectionChanged;
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Reacts to Calls being replaced as well as BaseTrigger; a new Calls instance is
        // subscribed for collection changes here in place of the old one.
        if (e.PropertyName == nameof(InCallScreenViewModel.Calls))
            SetCalls(_vm?.Calls as INotifyCollectionChanged);
        if (e.PropertyName == nameof(InCallScreenViewModel.Calls) || e.PropertyName == nameof(InCallScreenViewModel.BaseTrigger))
            Dispatcher.UIThread.Post(UpdateSingleCallVisibility, DispatcherPriority.Loaded);
    }

    private void Calls_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        Dispatcher.UIThread.Post(UpdateSingleCallVisibility, DispatcherPriority.Loaded);
    }

    private void UpdateSingleCallVisibility()
    {
        try
        {
            if (_vm == null)
                return;

            var calls = _vm.Calls;
            // One call with 0 or 1 CallList entries gives true; two calls, one call with a
            // CallList of 2, or an empty Calls gives false.
            bool showSingle = calls.Count == 1 && calls[0].CallList.Count <= 1;

            if (FadingGrid != null)
            {
                FadingGrid.IsVisible = showSingle;
                FadingGrid.InvalidateMeasure();
                FadingGrid.InvalidateArrange();
            }

            Console.WriteLine($"SingleCall visibility update: visible={showSingle} calls={calls.Count}");
        }
        catch (Exception ex)
        {
            Console.WriteLine("SingleCall visibility update failed: " + ex.Message);
        }
    }

    private void DTMF_KeyDown(object sender, KeyEventArgs e)
    {
        _ = (InCallScreenViewModel)DataContext!;
        _ = KeyHelper(e.Key);
    }

    private void DTMF_KeyReleased(object sender, KeyEventArgs e)
    {
        // Direct cast: a DataContext of any other type throws here instead of being skipped.
        var viewModel = (InCallScreenViewModel)DataContext!;
        viewModel.DTMFKeyReleasedCommand!.Execute();
    }

    /// <summary>
    /// Top-row and numpad digit keys map to the same digit string.
    /// </summary>
    private static string KeyHelper(Key key)
    {
        switch(key)
        {
            case Key.NumPad0: case Key.D0: return "0";
            case Key.NumPad1: case Key.D1: return "1";
            case Key.NumPad2: case Key.D2: return "2";
            case Key.NumPad3: case Key.D3: return "3";
            case Key.NumPad4: case Key.D4: return "4";
            case Key.NumPad5: case Key.D5: return "5";
            case Key.NumPad6: case Key.D6: return "6";
            case Key.NumPad7: case Key.D7: return "7";
            case Key.NumPad8: case Key.D8: return "8";
            case Key.NumPad9: case Key.D9: return "9";
            default: return "";
        }
    }
}
