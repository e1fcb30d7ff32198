/*
 * Code-behind for a message detail view. It keeps the message list scrolled to the newest item
 * while the user is near the bottom, starts or stops an embedded video player when the view
 * model's video path changes, opens a reaction flyout on long-press or right-tap over a message,
 * and forwards Enter from the input box to the view model. Setup happens on each DataContext
 * change. Scroll requests are merged into one posted dispatcher job, which then schedules a second
 * pass at lower priority.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Threading;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using welvorix.core;

namespace welvorix.avalonia;

public partial class MessageDetail : UserControl
{
    /// <summary>
    /// True while a scroll job is queued but not yet run, so bursts of collection changes post only
    /// one job.
    /// </summary>
    private bool _scrollScheduled;
    /// <summary>
    /// Cached on first successful lookup; stays null until the list box has a ScrollViewer in its
    /// visual tree.
    /// </summary>
    private ScrollViewer? _scrollViewer;
    private MessageDetailViewModel? _vm;
    /// <summary>
    /// Kept so the lambda can be detached from this view model on the next DataContext change.
    /// </summary>
    private PropertyChangedEventHandler? _vmPropertyChanged;

    public MessageDetail()
    {
        InitializeComponent();

        // Subscribe to MessageList changes once DataContext is set.
        DataContextChanged += OnDataContextChanged;

        // Attach the handlers for detecting reaction context menu events.
        AddHandler(InputElement.HoldingEvent, OnAnyHolding, RoutingStrategies.Tunnel | RoutingStrategies.Bubble);
        AddHandler(InputElement.RightTappedEvent, OnAnyRightTapped, RoutingStrategies.Tunnel | RoutingStrategies.Bubble);
    }
    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        // Detaching first stops a replaced view model from still driving this view's video player.
        if (_vm != null && _vmPropertyChanged != null)
            _vm.PropertyChanged -= _vmPropertyChanged;
        _vm = null;
        _vmPropertyChanged = null;

        if (DataContext is MessageDetailViewModel vm)
        {
            if (vm.MessageList is INotifyCollectionChanged collection)
            {
                // Removing before adding leaves a single subscription if the same collection is
                // assigned again.
                collection.CollectionChanged -= OnMessagesChanged;
                collection.CollectionChanged += OnMessagesChanged;
            }
            // Runs without the bottom check, so a newly shown conversation opens at its latest
            // message.
            ScrollToEnd();

            // The handler is kept so it can be removed when the DataContext changes.
            _vmPropertyChanged = (s, args) =>
            {
                if (args.PropertyName == nameof(MessageDetailViewModel.VideoLocalPath))
                {
                    var player = this.FindControl<FileVideoView>("VideoPlayer");
                    if (player == null) 
                        return;
                    
                    // A null or empty path stops playback instead of playing.
                    if (!string.IsNullOrEmpty(vm.VideoLocalPath))
                    {
                        player.Play(vm.VideoLocalPath);
                    }
                    else
                    {
                        player.Stop();
                    }
                }
            };
            vm.PropertyChanged += _vmPropertyChanged;
            _vm = vm;
        }
    }

    private bool IsCurrentlyAtBottom()
    {
        _scrollViewer ??= DetailListBox?.FindDescendantOfType<ScrollViewer>();
        if (_scrollViewer == null) return true; // no scroll viewer found, allow scrolling

        // Example: offset 900 plus viewport 400 is 1300; with extent 1340 the limit is 1290, so it
        // counts as bottom; with extent 1400 the limit is 1350, so it does not.
        return _scrollViewer.Offset.Y + _scrollViewer.Viewport.Height >= _scrollViewer.Extent.Height - 50; // within 50px of bottom
    }

    private void OnMessagesChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (!IsCurrentlyAtBottom()) return; // user is reading history, don't hijack scroll

        ScrollToEnd();
    }

    private void ScrollToEnd()
    {
        // Coalesce multiple NotifyCollectionChanged events within one batch into one scroll.
        if (_scrollScheduled)
            return;
        _scrollScheduled = true;
        // Loaded priority lets the list realize the new items before the scroll runs.
        Dispatcher.UIThread.Post(() =>
        {
            _scrollScheduled = false;
            ScrollToEndCore();
        }, DispatcherPriority.Loaded);
    }

    private void ScrollToEndCore()
    {
        try
        {
            if (DetailListBox?.ItemCount > 0)
            {
                DetailListBox.ScrollIntoView(DetailListBox.ItemCount - 1);

                // A second pass after layout settles to make sure we actually hit the bottom.
                Dispatcher.UIThread.Post(() =>
                {
                    // Looks the ScrollViewer up again rather than using the cached field.
                    var scroll = DetailListBox.FindDescendantOfType<ScrollViewer>();
                    scroll?.ScrollToEnd();
                }, DispatcherPriority.Background);
            }
        }
        catch (Exception ex)
        {
            // Errors are only written to the console, and the scroll is skipped.
            Console.WriteLine(ex.Message);
        }
    }

    private void OnAnyHolding(object? sender, HoldingRoutedEventArgs e)
    {
        // Holding also reports later states; acting only on Started opens the picker once per
        // press.
        if (e.HoldingState != HoldingState.Started)
            return;
        ShowReactionPicker(e.Source as Control);
    }

    private void OnAnyRightTapped(object? sender, TappedEventArgs e)
    {
        ShowReactionPicker(e.Source as Control);
    }

    private void ShowReactionPicker(Control? source)
    {
        // Walk up to the control that holds both the message and its attached flyout.
        for (var c = source; c != null; c = c.Parent as Control)
        {
            // The nearest ancestor carrying both a TextMessage and an attached flyout is used; if
            // that message has no Jid, the walk ends without opening anything.
            if (c.DataContext is TextMessage msg &&
                FlyoutBase.GetAttachedFlyout(c) != null)
            {
                if (msg.MsgSummary is null || string.IsNullOrEmpty(msg.MsgSummary.Jid))
                    return;
                var vm = DataContext as MessageDetailViewModel;
                // Records the target message before the flyout opens, so a chosen reaction applies
                // to it.
                vm?.SetReactingMessageCommand?.Execute(msg);
                FlyoutBase.ShowAttachedFlyout(c);
                return;
            }
        }
    }

    private void MessageText_OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // On mobile, Enter from the software keyboard does not send the message.
            if (OperatingSystem.IsIOS() || OperatingSystem.IsAndroid())
            {
                e.Handled = true;
                return;
            }
            // Assumes DataContext is a MessageDetailViewModel; the cast throws otherwise.
            var vm = (MessageDetailViewModel)DataContext!;
            var text = vm.PendingMessageText;
            vm.SendKeyDownEnterCommand.Execute(text);
        }
    }
}
