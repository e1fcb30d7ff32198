using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using welvorix.core;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Material.Icons;
using Prism.Events;
using Control = Avalonia.Controls.Control;

namespace welvorix.avalonia;

public partial class MessageDetailTablet : UserControl
{
    private IEventAggregator _ea;
    private bool _scrollScheduled;
    private ScrollViewer _scrollViewer;
    private MessageDetailViewModel? _vm;
    private PropertyChangedEventHandler? _vmPropertyChanged;

    public MessageDetailTablet(IEventAggregator ea)
    {
        // Subscribes before Loaded is wired, so the publish in MessageDetailTablet_Loaded already
        // reaches NavigateMessageDetail and scrolls to the newest message.
        InitializeComponent();
        _ea = ea;
        _ea.GetEvent<NavigateMessageDetail>().Subscribe(NavigateMessageDetail);
        Loaded += MessageDetailTablet_Loaded;
        // hold = touch/pen press+hold; tap = primary pointer only (mouse left); right-tap = secondary.
        AddHandler(InputElement.HoldingEvent, OnAnyHolding,
            RoutingStrategies.Tunnel | RoutingStrategies.Bubble, handledEventsToo: false);
        AddHandler(InputElement.RightTappedEvent, OnAnyRightTapped,
            RoutingStrategies.Tunnel | RoutingStrategies.Bubble, handledEventsToo: false);
        DataContextChanged += (s, e) =>
        {
            if (_vm != null && _vmPropertyChanged != null)
                _vm.PropertyChanged -= _vmPropertyChanged;
            _vm = null;
            _vmPropertyChanged = null;

            if (DataContext is MessageDetailViewModel vm)
            {
                // Watch for appended messages so a new message arriving while we were scrolled to the
                // bottom keeps us pinned (OnMessagesChanged re-checks IsAtBottom at mutation time).
                if (vm.MessageList is INotifyCollectionChanged msgs)
                {
                    // Detaching first keeps the handler attached at most once if the same
                    // collection comes back through another DataContext change.
                    msgs.CollectionChanged -= OnMessagesChanged;
                    msgs.CollectionChanged += OnMessagesChanged;
                }

                ScrollToEnd();

                // The handler is kept so it can be removed when the DataContext changes.
                _vmPropertyChanged = (sender, args) =>
                {
                    if (args.PropertyName == nameof(MessageDetailViewModel.VideoLocalPath))
                    {
                        var player = this.FindControl<FileVideoView>("VideoPlayer");

                        if (player == null)
                            return;

                        // A null or empty path stops the player, so clearing VideoLocalPath is how
                        // playback ends.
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
        };
    }

    private void MessageDetailTablet_Loaded(object? sender, EventArgs e)
    {
        _ea.GetEvent<NavigateMessageDetail>().Publish();
    }
    
    private bool IsCurrentlyAtBottom()
    {
        _scrollViewer ??= DetailListBox?.FindDescendantOfType<ScrollViewer>();
        // Returning true here means a change that lands before the template builds still schedules
        // a scroll.
        if (_scrollViewer == null) return true; // nothing scrollable yet -> treat as "at bottom"

        // Show roughly where you currently are: the scroll offset plus how much is visible.
        var visibleBottom = _scrollViewer.Offset.Y + _scrollViewer.Viewport.Height;

        // "At (or very near) the bottom" — a small threshold absorbs the height of an appended
        // bubble, so we still count as at-bottom right after a new message lands. The content
        // height you'd need to be below tells us whether anything is below what you see.
        return visibleBottom >= _scrollViewer.Extent.Height - 50;
    }
    
    private void NavigateMessageDetail()
    {
        ScrollToEnd();
    }

    // New message(s) appended: only follow the bottom if the user was already there. If they were
    // scrolled up reading history, leave them alone so we don't snatch the view away.
    private void OnMessagesChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // This check runs when the collection changes, before layout has measured the new items,
        // so the 50-pixel margin has to cover the new bubble's height.
        if (!IsCurrentlyAtBottom())
        {
            return;
        }
        
        ScrollToEnd();
    }

    // Coalesce: a batch import or large sync fires CollectionChanged many times, but the user
    // only needs to jump to the bottom once. Schedule one scroll; ignore the rest until it runs.
    private void ScrollToEnd()
    {
        // The flag only resets inside the posted callback, so any number of calls before it runs
        // produce one scroll.
        if (_scrollScheduled)
        {
            return;
        }
        _scrollScheduled = true;
        // Loaded priority waits for layout, so ItemCount and the extent include the newest items.
        Dispatcher.UIThread.Post(() =>
        {
            // Clearing the flag before the scroll lets a change raised during the scroll schedule
            // another one.
            _scrollScheduled = false;
            ScrollToEndCore();
        }, DispatcherPriority.Loaded);
    }
    
    private void ScrollToEndCore()
    {
        try
        {
            // Jump to ~the last item INSTANTLY first (ScrollIntoView lands at the last row's
            // TOP edge, which would leave its bubble half-hidden)…
            if (DetailListBox?.ItemCount > 0)
            {
                DetailListBox.ScrollIntoView(DetailListBox.ItemCount - 1);

                // …then scroll to the very end of the extent so the last bubble ends up
                // completely in view.
                Dispatcher.UIThread.Post(() =>
                {
                    var scroll = DetailListBox.FindDescendantOfType<ScrollViewer>();
                    scroll?.ScrollToEnd();
                }, DispatcherPriority.Background);
            }
        }
        catch (Exception ex)
        {
            // A failed scroll is only logged and never reaches the caller.
            Console.WriteLine(ex.Message);
        }
    }
    
    
    private void OnAnyHolding(object? sender, HoldingRoutedEventArgs e)
    {
        // Holding also fires Completed or Cancelled, and reacting only to Started opens the picker
        // once per hold.
        if (e.HoldingState != HoldingState.Started) return;        // act only when the hold registers
        ShowReactionPicker(e.Source as Control);
    }

    private void OnAnyRightTapped(object? sender, TappedEventArgs e)
    {
        ShowReactionPicker(e.Source as Control);
    }

    private void ShowReactionPicker(Control? source)
    {
        // Walk up from what was pressed to the nearest bubble that has a flyout attached
        // (our reaction picker) and a message bound. First hit handles it — this also keeps
        // a single chosen-image click from opening three stacked popups.
        var c = source;
        while (c != null)
        {
            if (c.DataContext is TextMessage message && FlyoutBase.GetAttachedFlyout(c) != null)
            {
                // Only react to messages that have an id
                if (message.MsgSummary == null || string.IsNullOrEmpty(message.MsgSummary.Jid))
                {
                    // The walk stops at the first matching bubble even without a Jid, so an outer
                    // bubble is never tried.
                    return; // No id, cannot react
                }

                if (DataContext is MessageDetailViewModel viewModel)
                {
                    // The view model gets the target message before the flyout shows, so the
                    // picker knows which message it reacts to.
                    viewModel.SetReactingMessageCommand?.Execute(message);
                }

                FlyoutBase.ShowAttachedFlyout(c);
                return;
            }

            c = c.Parent as Control;
        }
    }

    private void MessageText_OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // On mobile, Enter is marked handled without sending, so the key never submits a
            // message there.
            if (OperatingSystem.IsIOS() || OperatingSystem.IsAndroid())
            {
                e.Handled = true;
                return;
            }

            var vm = (MessageDetailViewModel)DataContext;
            // A missing PendingMessageText is sent as an empty string, never as null.
            var text = vm?.PendingMessageText ?? string.Empty;

            if (vm == null)
                return;

            vm.SendKeyDownEnterCommand.Execute(text);
        }
    }
}
