/*
 * Builds the card for one call group and repaints the cards currently on screen.
 * BuildCallGroupItem puts together a bordered card from a title row, a row of round action buttons
 * and a nested list of calls, and registers named parts in the name scope it is given. Most text,
 * color and visibility values are reflection bindings against the group's data context, often
 * through converters looked up as resources on this control. Those resources must therefore be
 * findable from this control when a card is built. UpdateColors walks the containers of the outer
 * CallList and requests a redraw of each realized card.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Input;

namespace welvorix.avalonia;

public partial class MultiInCallScreenTablet : UserControl
{
    /// <summary>
    /// Re-renders every realized call item.
    /// </summary>
    public void UpdateColors()
    {
        // ItemsSource must be set before this runs: the null-forgiving operator adds no check, and
        // a foreach over a null source throws.
        foreach (var item in CallList.ItemsSource!)
        {
            // An item with no realized container yields no ContentPresenter, so the next check
            // skips it and only cards on screen are touched.
            var container = CallList.ContainerFromItem(item);
            if (container is not ContentPresenter presenter) continue;
            // The presenter's child is the control on screen; only a root named "Item" is
            // invalidated.
            if (presenter.Child is Control control
                && control.Name == "Item")
            {
                // Only a redraw is requested; nothing here re-evaluates the card's Background
                // binding.
                control.InvalidateVisual();
            }
        }
    }

    /// <summary>
    /// The Border named "Item" is the root that UpdateColors looks for, so renaming it stops those
    /// redraws. Names registered here and in the row builders (Item, CallList, Holder,
    /// moreOptionsBtn) can be found through the given scope.
    /// </summary>
    private Control BuildCallGroupItem(INameScope nameScope)
    {
        var item = new Border
        {
            Name = "Item",
            BorderBrush = ResourceBrush("DarkerWhiteSmoke"),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(10),
            Margin = new Thickness(5, 0, 5, 10)
        };
        nameScope.Register("Item", item);
        // The card's background follows the group's ReferId through TransferColorConverter.
        item.Bind(Border.BackgroundProperty, Converted("ReferId", "TransferColorConverter"));

        var header = new StackPanel { HorizontalAlignment = HorizontalAlignment.Stretch };
        header.Classes.AddRange(new[] { "Vertical", "Spacing5" });
        header.Children.Add(BuildTitleRow(nameScope));
        header.Children.Add(BuildActionRow(nameScope));

        var separator = new Separator();
        separator.Classes.Add("HorizontalSeparator");

        var callList = new ItemsControl
        {
            Name = "CallList",
            ItemTemplate = new FuncDataTemplate<CallDisplayInfo>((_, scope) => BuildCallItem())
        };
        // Each entry of the group's own CallList is drawn by BuildCallItem. The template's scope
        // argument is not used for these controls.
        callList.Bind(ItemsControl.ItemsSourceProperty, new ReflectionBinding("CallList"));
        nameScope.Register("CallList", callList);

        var content = new StackPanel { Margin = new Thickness(10) };
        content.Classes.AddRange(new[] { "Vertical", "Spacing5" });
        content.Children.Add(header);
        content.Children.Add(separator);
        content.Children.Add(callList);

        item.Child = content;
        return item;
    }

    private Control BuildTitleRow(INameScope nameScope)
    {
        var holder = new DockPanel { Name = "Holder", HorizontalAlignment = HorizontalAlignment.Stretch };
        nameScope.Register("Holder", holder);

        // The fixed width of 170 and the NoWrap class keep long titles from pushing the duration
        // label out of the row.
        var title = new TextBlock { Width = 170 };
        title.Classes.AddRange(new[] { "DSubTitleTextStyle", "NoWrap" });
        DockPanel.SetDock(title, Dock.Left);
        // With a null parameter, CallStateConverter receives the values [State, AccountName] in
        // that order and produces the title text.
        title.Bind(TextBlock.TextProperty, StateBinding("CallStateConverter", null, "State", "AccountName"));

        var duration = new Label
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(10, 0, 0, 0)
        };
        duration.Classes.Add("DLabelTextStyle");
        DockPanel.SetDock(duration, Dock.Right);
        // The duration is shown exactly as inCallTimeString provides it, with no converter.
        duration.Bind(ContentControl.ContentProperty, new ReflectionBinding("inCallTimeString"));

        holder.Children.Add(title);
        holder.Children.Add(duration);
        return holder;
    }

    private Control BuildActionRow(INameScope nameScope)
    {
        var row = new DockPanel { HorizontalAlignment = HorizontalAlignment.Stretch };

        var buttons = new StackPanel { HorizontalAlignment = HorizontalAlignment.Left };
        buttons.Classes.AddRange(new[] { "Spacing10", "Horizontal" });
        Grid.SetColumn(buttons, 1);
        DockPanel.SetDock(buttons, Dock.Left);

        // The first argument becomes a style class beside ButtonStyle and Size35, and the command
        // path is bound against the group's data context.
        var record = RoundButton("WhiteBlack", "StartStopRecordingCommand", AppResources.A11yStopRecord,
            Icon("record_regular", "IconSize17"));
        // The record button has a fixed color, and its visibility comes straight from RecordState
        // instead of CallStateVisibilityConverter.
        record.Foreground = new ImmutableSolidColorBrush(0xFFB22222);
        record.Bind(Visual.IsVisibleProperty, new ReflectionBinding("RecordState"));
        buttons.Children.Add(record);

        var mute = RoundButton("WhiteBlack", "MuteBtnCommand", AppResources.A11yMuteCall,
            Icon("mic_off_regular", "IconSize17"));
        // The Mute/Unmute shortcut key (KeyEnabledConverter) is this button's hot key.
        mute.Bind(Button.HotKeyProperty, Shortcut("MuteUnmute"));
        mute.Bind(Button.ForegroundProperty, Converted("MuteState", "IncallBtnColorConverter"));
        mute.Bind(Visual.IsVisibleProperty, VisibilityBinding("MuteButton"));
        buttons.Children.Add(mute);

        var hold = RoundButton("WhiteBlack", "HoldBtnCommand", AppResources.A11yHoldCall,
            Icon("pause_regular", "IconSize17"));
        // Hold and Resume both take their color from HoldState, so the two buttons change color
        // together.
        hold.Bind(Button.ForegroundProperty, Converted("HoldState", "IncallBtnColorConverter"));
        hold.Bind(Visual.IsVisibleProperty, VisibilityBinding("HoldButton"));
        buttons.Children.Add(hold);

        var transferNow = RoundButton("WhiteBlack", "AttendedTransferBtnCommand", AppResources.A11yAttendedTransfer,
            Icon("arrow_trending_regular", "IconSize17"));
        transferNow.Bind(Visual.IsVisibleProperty, VisibilityBinding("TransferNowButton"));
        buttons.Children.Add(transferNow);

        var resume = RoundButton("WhiteBlack", "ResumeBtnCommand", AppResources.A11yResumeCall,
            Icon("play_regular", null));
        resume.Bind(Button.ForegroundProperty, Converted("HoldState", "IncallBtnColorConverter"));
        resume.Bind(Visual.IsVisibleProperty, VisibilityBinding("ResumeButton"));
        buttons.Children.Add(resume);

        var answer = RoundButton("AnswerCall", "AnswerCallCommand", AppResources.AnswerCall,
            Icon("phone_regular", null, Brushes.White));
        answer.Bind(Button.HotKeyProperty, Shortcut("AnswerCall"));
        DockPanel.SetDock(answer, Dock.Left);
        answer.Bind(Visual.IsVisibleProperty, VisibilityBinding("AnswerCallButton"));
        buttons.Children.Add(answer);

        var answerVideo = RoundButton("AnswerCall", "AnswerVideoCommand", AppResources.A11yAnswerVideo,
            Icon("video_regular", null, Brushes.White));
        DockPanel.SetDock(answerVideo, Dock.Left);
        answerVideo.Bind(Visual.IsVisibleProperty, VisibilityBinding("AnswerVideoButton"));
        buttons.Children.Add(answerVideo);

        var forward = RoundButton("Blue", "HideShowForwardCommand", AppResources.A11yForwardCall,
            Icon("call_forward_regular", null, Brushes.White));
        DockPanel.SetDock(forward, Dock.Left);
        forward.Bind(Visual.IsVisibleProperty, VisibilityBinding("ForwardButton"));
        buttons.Children.Add(forward);

        // A null command path binds no Command, so clicking this button only opens the flyout set
        // below.
        var moreOptions = RoundButton("WhiteBlack", null, AppResources.A11yMoreOptions,
            Icon("more_vertical_regular", "IconSize17"));
        moreOptions.Name = "moreOptionsBtn";
        nameScope.Register("moreOptionsBtn", moreOptions);
        moreOptions.Bind(Visual.IsVisibleProperty, VisibilityBinding("MoreButton"));
        moreOptions.Flyout = BuildMoreOptionsFlyout();
        buttons.Children.Add(moreOptions);

        var endCall = RoundButton("EndCall", "EndCallCommand", AppResources.A11yHangUp,
            Icon("call_end_regular", null, Brushes.White));
        endCall.Bind(Button.HotKeyProperty, Shortcut("DeclineCall"));
        DockPanel.SetDock(endCall, Dock.Right);
        // DockPanel fills the remaining space with its last child by default, and endCall is added
        // last. The Right alignment keeps the button at the right edge instead of stretched over
        // that space.
        endCall.HorizontalAlignment = HorizontalAlignment.Right;

        // The End call shortcut hangs up as that button does (whose hot key is Decline's), from a
        // button of no size, as MainWindow carries the Accounts shortcut.
        var endCallKey = new Button { Width = 0, Height = 0 };
        endCallKey.Bind(Button.CommandProperty, new ReflectionBinding("EndCallCommand"));
        endCallKey.Bind(Button.HotKeyProperty, Shortcut("EndCallOp"));
        DockPanel.SetDock(endCallKey, Dock.Left);

        // The order of adding matters: both Left-docked children stack from the left in this
        // order, and endCall must stay last to take the leftover space.
        row.Children.Add(endCallKey);
        row.Children.Add(buttons);
        row.Children.Add(endCall);
        return row;
    }

    private MenuFlyout BuildMoreOptionsFlyout()
    {
        var flyout = new MenuFlyout { Placement = PlacementMode.BottomEdgeAlignedLeft };

        // Video, Record and Merge share ShowMoreOptionsCommand, and this string tells the command
        // which action was chosen.
        var video = new MenuItem { CommandParameter = "Video" };
        video.Classes.Add("DMenuItemStyle");
        video.Bind(MenuItem.HeaderProperty, ParentContext("AddRemoveVideoText"));
        video.Bind(MenuItem.CommandProperty, ParentContext("ShowMoreOptionsCommand"));
        // Enabled state and visibility use the same binding, so a hidden entry also cannot be
        // invoked by keyboard.
        video.Bind(InputElement.IsEnabledProperty, VisibilityBinding("AddRemoveVideo"));
        video.Bind(Visual.IsVisibleProperty, VisibilityBinding("AddRemoveVideo"));
        flyout.Items.Add(video);

        var recording = new MenuItem { CommandParameter = "Record" };
        recording.Classes.Add("DMenuItemStyle");
        recording.Bind(MenuItem.HeaderProperty, ParentContext("RecordingText"));
        recording.Bind(MenuItem.CommandProperty, ParentContext("ShowMoreOptionsCommand"));
        recording.Bind(InputElement.IsEnabledProperty, VisibilityBinding("StartStopRecord"));
        recording.Bind(Visual.IsVisibleProperty, VisibilityBinding("StartStopRecord"));
        flyout.Items.Add(recording);

        var merge = new MenuItem { Header = AppResources.MergeCalls, CommandParameter = "Merge" };
        merge.Classes.Add("DMenuItemStyle");
        merge.Bind(MenuItem.CommandProperty, ParentContext("ShowMoreOptionsCommand"));
        merge.Bind(Visual.IsVisibleProperty, VisibilityBinding("MergeCalls"));
        // Merge is shown through MergeCalls. It is enabled by SplitCallVisibilityConverter with
        // parameter "Invert", fed the State and the whole group item (path ".").
        merge.Bind(InputElement.IsEnabledProperty, StateBinding("SplitCallVisibilityConverter", "Invert", "State", "."));
        flyout.Items.Add(merge);

        // Transfer uses its own command with no parameter, and it is enabled unconditionally; only
        // its visibility depends on call state.
        var transfer = new MenuItem { Header = AppResources.Transfer };
        transfer.Bind(MenuItem.CommandProperty, ParentContext("HideShowTransferCommand"));
        transfer.Classes.Add("DMenuItemStyle");
        transfer.IsEnabled = true;
        transfer.Bind(Visual.IsVisibleProperty, VisibilityBinding("AttendedTransferMenu"));
        flyout.Items.Add(transfer);

        return flyout;
    }

    /// <summary>
    /// The Button's Content is the PathIcon that is passed in. The automation name gives screen
    /// readers a label for a button that shows only an icon.
    /// </summary>
    private Button RoundButton(string colorClass, string? commandPath, string automationName, PathIcon icon)
    {
        var button = new Button { Content = icon };
        button.Classes.AddRange(new[] { colorClass, "ButtonStyle", "Size35" });
        if (commandPath is not null)
            button.Bind(Button.CommandProperty, new ReflectionBinding(commandPath));
        AutomationProperties.SetName(button, automationName);
        return button;
    }

    private PathIcon Icon(string key, string? styleClass, IBrush? foreground = null)
    {
        // If the resource is missing or is not a Geometry, Data is null and the icon draws
        // nothing.
        var icon = new PathIcon { Data = this.FindResource(key) as Geometry };
        if (styleClass is not null)
            icon.Classes.Add(styleClass);
        if (foreground is not null)
            icon.Foreground = foreground;
        return icon;
    }

    /// <summary>
    /// A Color resource is wrapped in an immutable brush; any other kind of resource, or a missing
    /// one, gives null.
    /// </summary>
    private IBrush? ResourceBrush(string key) => this.FindResource(key) switch
    {
        IBrush brush => brush,
        Color color => new ImmutableSolidColorBrush(color),
        _ => null
    };

    /// <summary>
    /// If the converter resource is missing or is not an IValueConverter, Converter stays null and
    /// the raw value is bound.
    /// </summary>
    private ReflectionBinding Converted(string path, string converterKey) =>
        new(path) { Converter = this.FindResource(converterKey) as IValueConverter };

    /// <summary>
    /// The hot key of the shortcut with this action, from the screen view model's ShortcutKeys.
    /// </summary>
    private ReflectionBinding Shortcut(string action) =>
        new("$parent[UserControl].DataContext.ShortcutKeys")
        {
            TypeResolver = (_, _) => typeof(UserControl),
            Converter = this.FindResource("KeyEnabledConverter") as IValueConverter,
            ConverterParameter = action
        };

    /// <summary>
    /// For example, VisibilityBinding("HoldButton") passes [State, ReferId, CallList] to
    /// CallStateVisibilityConverter with "HoldButton" as the parameter. The converter then decides
    /// visibility for that one control.
    /// </summary>
    private MultiBinding VisibilityBinding(string parameter) =>
        StateBinding("CallStateVisibilityConverter", parameter, "State", "ReferId", "CallList");

    /// <summary>
    /// The converter receives the values in the order the paths are listed. A missing converter
    /// resource leaves Converter null.
    /// </summary>
    private MultiBinding StateBinding(string converterKey, object? parameter, params string[] paths)
    {
        var binding = new MultiBinding
        {
            Converter = this.FindResource(converterKey) as IMultiValueConverter,
            ConverterParameter = parameter
        };
        foreach (var path in paths)
            binding.Bindings.Add(new ReflectionBinding(path));
        return binding;
    }

    /// <summary>
    /// The path is resolved against the DataContext of the nearest StackPanel ancestor in the
    /// logical tree, not against the menu item's own context.
    /// </summary>
    private static ReflectionBinding ParentContext(string property) =>
        new("DataContext." + property)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(StackPanel),
                Tree = TreeType.Logical
            }
        };
}
