/*
 * Builds the call screen of this control in code and binds almost every property to the first
 * entry of a Calls collection on the data context. PopulateLayout first registers converters in
 * the control's resources, then nests panels, text, number fields and buttons under one root stack
 * panel. The helpers below share the work: CreateCallButton and CreateIcon make styled buttons and
 * path icons, CreateBinding and CreateMultiBinding build reflection bindings whose converters are
 * fetched by key through FindStaticResource, and CreateStateBinding gives many buttons one
 * converter keyed by button name. Named elements go into a fresh name scope, which is attached to
 * the control and completed last. AvatarInitials reduces a display name to up to three initials
 * for the avatar.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Generators;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using Avalonia.Threading;
using Avalonia.Interactivity;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Styling;
using welvorix.core;
using welvorix.avalonia.Resources.Languages;

namespace welvorix.avalonia;

public partial class SingleCall : UserControl
{
    /// <summary>
    /// Builds the full visual tree in one pass. The converter resources must be added before any
    /// binding is created, because CreateBinding and CreateMultiBinding look up converters by key
    /// when each binding is built. A binding made before its key exists gets whatever the
    /// application resources hold, or no converter at all.
    /// </summary>
    private void PopulateLayout()
    {
        // Names registered here can't be found by name until the scope is attached to the control
        // at the end of this method.
        var nameScope = new NameScope();

        // The 100 by 100 ellipse matches the avatar's AvatarImageSize of 100 and corner radius of
        // 50, so the picture is clipped to a circle of the same size.
        Resources.Add("ClipGeometry", new EllipseGeometry(new Rect(0, 0, 100, 100)));
        Resources.Add("ButtonSelectedColourConverter", new ButtonSelectedColourConverter());
        Resources.Add("KeyEnabledConverter", new KeyEnabledConverter());
        Resources.Add("IncallBtnColorConverter", new IncallBtnColorConverter());
        Resources.Add("CallStateConverter", new CallStateConverter());
        Resources.Add("ContactIdIconVisibilityConverter", new ContactIdIconVisibilityConverter());
        Resources.Add("SingleCallConverter", new SingleCallConverter());
        Resources.Add("SingleCallStateEnabledConverter", new SingleCallStateEnabledConverter());
        Resources.Add("SingleCallStateVisibilityConverter", new SingleCallStateVisibilityConverter());
        // Wraps the static TextForIdentity in a one-way converter, so a called party string of
        // "Ann Lee" is shown in the avatar as "AL".
        Resources.Add("AvatarInitialsTextConverter", new FuncValueConverter<string, string>(AvatarInitials.TextForIdentity));
        Resources.Add("ContactIdToImageConverter", new ContactIdToImageConverter());
        Resources.Add("ContactIdVisibilityConverter", new ContactIdVisibilityConverter());
        Resources.Add("IncomingCallState", new IncomingCallState());
        Resources.Add("BooleanInvertConverter", new BooleanInvertConverter());
        Resources.Add("AddVideoConverter", new AddVideoConverter());

        var fadingGrid = new StackPanel
        {
            Name = "FadingGrid",
            VerticalAlignment = VerticalAlignment.Top
        };
        fadingGrid.Classes.AddRange(new[] { "Spacing30", "Vertical", "MobileMargin" });
        Grid.SetRow(fadingGrid, 0);
        nameScope.Register("FadingGrid", fadingGrid);
        // The whole screen is shown or hidden by SingleCallConverter, with "singlecall" as
        // parameter. It gets three values in this order: Calls, Calls.Count and BaseTrigger, and
        // it runs again whenever any of them changes.
        fadingGrid.Bind(Visual.IsVisibleProperty,
            CreateMultiBinding("SingleCallConverter", "singlecall", BindingMode.Default, "Calls", "Calls.Count", "BaseTrigger"));
        Content = fadingGrid;

        // caller details
        var callerPanel = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Width = 300
        };
        callerPanel.Classes.AddRange(new[] { "Spacing30", "Vertical" });
        fadingGrid.Children.Add(callerPanel);

        var avatar = new AvatarView
        {
            AvatarFontSize = 40,
            HorizontalAlignment = HorizontalAlignment.Center,
            AvatarImageRadius = new CornerRadius(50),
            AvatarImageSize = 100,
            AvatarLabelMargin = new Thickness(0),
            AvatarPathIconMargin = new Thickness(0),
            AvatarPathIconSize = 50
        };
        // The avatar and the text below both read the first call leg of the first call,
        // Calls[0].CallList[0].
        avatar.Bind(AvatarView.AvatarNameProperty,
            CreateBinding("Calls[0].CallList[0].calledPartyString", "AvatarInitialsTextConverter"));
        avatar.Bind(AvatarView.AvatarImageProperty,
            CreateBinding("Calls[0].CallList[0].contactId", "ContactIdToImageConverter", mode: BindingMode.OneWay));
        // Image and initials use the same converter on the contact id. The parameter,
        // "CalledPartyImage" or "CalledPartyInitials", decides which of the two this binding
        // answers for.
        avatar.Bind(AvatarView.AvatarImageVisibilityProperty,
            CreateBinding("Calls[0].CallList[0].contactId", "ContactIdVisibilityConverter", "CalledPartyImage"));
        avatar.Bind(AvatarView.AvatarLabelVisibilityProperty,
            CreateBinding("Calls[0].CallList[0].contactId", "ContactIdVisibilityConverter", "CalledPartyInitials"));
        // Set once with SetValue, not bound. The geometry is resolved now, and a key that can't be
        // found leaves the property null.
        avatar.SetValue(AvatarView.AvatarClipGeometryProperty, FindStaticResource("ClipGeometry"));
        avatar.SetValue(AvatarView.AvatarPathIconDataProperty, FindStaticResource("person_regular"));
        // The placeholder person icon depends on both the contact id and the called party string,
        // in that order, so it needs a multi-binding rather than a single path.
        avatar.Bind(AvatarView.AvatarPathIconVisibilityProperty,
            CreateMultiBinding("ContactIdIconVisibilityConverter", null, BindingMode.Default,
                "Calls[0].CallList[0].contactId", "Calls[0].CallList[0].calledPartyString"));
        callerPanel.Children.Add(avatar);

        var detailsPanel = new StackPanel();
        detailsPanel.Classes.AddRange(new[] { "Vertical", "Spacing5" });
        callerPanel.Children.Add(detailsPanel);

        var calledPartyText = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            FontSize = 30,
            Width = 300,
            MaxHeight = 40,
            TextAlignment = TextAlignment.Center
        };
        calledPartyText.Classes.AddRange(new[] { "MTitleTextStyle", "NoWrap" });
        calledPartyText.Bind(TextBlock.TextProperty, CreateBinding("Calls[0].CallList[0].calledPartyString"));
        detailsPanel.Children.Add(calledPartyText);

        var statusPanel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center };
        statusPanel.Classes.AddRange(new[] { "Spacing15", "Horizontal" });
        detailsPanel.Children.Add(statusPanel);

        var callStateText = new TextBlock();
        callStateText.Classes.AddRange(new[] { "MSecondaryTextStyle", "NoWrap" });
        // A polite live setting lets screen readers announce call state changes without
        // interrupting what they are reading.
        AutomationProperties.SetLiveSetting(callStateText, AutomationLiveSetting.Polite);
        AutomationProperties.SetName(callStateText, AppResources.A11yCallStatus);
        // The status text is built from two values, the call state and the account name, passed to
        // CallStateConverter in that order.
        callStateText.Bind(TextBlock.TextProperty,
            CreateMultiBinding("CallStateConverter", null, BindingMode.Default, "Calls[0].State", "Calls[0].AccountName"));
        statusPanel.Children.Add(callStateText);

        var callTimeLabel = new Label();
        callTimeLabel.Bind(ContentControl.ContentProperty, CreateBinding("Calls[0].inCallTimeString"));
        callTimeLabel.Classes.Add("MSecondaryTextStyle");
        statusPanel.Children.Add(callTimeLabel);

        var statisticsButton = new Button();
        statisticsButton.Classes.AddRange(new[] { "WhiteBlack", "ButtonStyle", "Size35" });
        statisticsButton.Bind(Button.CommandProperty, CreateBinding("ShowCallStatisticsCommand"));
        AutomationProperties.SetName(statisticsButton, AppResources.CallStatistics);
        // The info icon is sized down to 16 by 16, smaller than the other button icons, to fit the
        // 35-size button beside the status text.
        var statisticsIcon = CreateIcon("info_regular", new ImmutableSolidColorBrush(0xFF1976D2));
        statisticsIcon.Height = 16;
        statisticsIcon.Width = 16;
        statisticsButton.Content = statisticsIcon;
        statusPanel.Children.Add(statisticsButton);

        // entered DTMF digits
        var dtmfBorder = new Border
        {
            Width = 250,
            Height = 45,
            Background = new ImmutableSolidColorBrush(0xFFF5F5F5),
            CornerRadius = new CornerRadius(7),
            HorizontalAlignment = HorizontalAlignment.Center
        };
        // The digit display and the keypad below both follow DTMFState, so they appear and
        // disappear together.
        dtmfBorder.Bind(Visual.IsVisibleProperty, CreateBinding("Calls[0].DTMFState"));
        AutomationProperties.SetName(dtmfBorder, AppResources.A11yDtmfDigitField);
        var dtmfText = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            TextAlignment = TextAlignment.Center,
            FontSize = 24
        };
        dtmfText.Bind(TextBlock.TextProperty, CreateBinding("Calls[0].DTMFString"));
        dtmfText.SetValue(TextBlock.FontFamilyProperty, FindStaticResource("FigtreeRegular"));
        dtmfText.SetValue(TextBlock.ForegroundProperty, FindStaticResource("Obsidian"));
        dtmfBorder.Child = dtmfText;
        fadingGrid.Children.Add(dtmfBorder);

        // number entry for transfers and forwarding
        fadingGrid.Children.Add(CreateNumberEntryPanel("Calls[0].AttnTransferMode", "Calls[0].AttendedTransferNumber",
            AppResources.A11yTransferNumberField, "AnswerCall", "Calls[0].MakeAttendedTransferCallCommand",
            AppResources.A11yAttendedTransfer, "phone_regular"));
        // Each number entry row is shown only while its own mode flag on the call is true.
        // Attended and blind transfer share the transfer field name but differ in command and
        // icon. Forwarding uses the Blue button class instead of AnswerCall.
        fadingGrid.Children.Add(CreateNumberEntryPanel("Calls[0].TransferMode", "Calls[0].BlindTransferNumber",
            AppResources.A11yTransferNumberField, "AnswerCall", "Calls[0].TransferBtnCommand",
            AppResources.A11yBlindTransfer, "arrow_trending_regular"));
        fadingGrid.Children.Add(CreateNumberEntryPanel("Calls[0].ForwardMode", "Calls[0].ForwardNumber",
            AppResources.A11yPhoneNumberField, "Blue", "Calls[0].ForwardBtnCommand",
            AppResources.A11yForwardCall, "call_forward_regular"));

        // keypad
        var dtmfPanel = new StackPanel();
        dtmfPanel.Bind(Visual.IsVisibleProperty, CreateBinding("Calls[0].DTMFState"));
        var dtmfGrid = new DTMFGridTablet();
        // The keypad's data context is the call itself, so its own bindings resolve against
        // Calls[0] rather than this control's data context.
        dtmfGrid.Bind(StyledElement.DataContextProperty, CreateBinding("Calls[0]"));
        dtmfPanel.Children.Add(dtmfGrid);
        fadingGrid.Children.Add(dtmfPanel);

        // in-call controls
        var controlsPanel = new StackPanel { MinHeight = 300 };
        // The leading "!" negates DTMFState, so this panel hides exactly when the keypad panel
        // above is visible and shows again when it closes.
        controlsPanel.Bind(Visual.IsVisibleProperty, CreateBinding("!Calls[0].DTMFState"));
        controlsPanel.Classes.AddRange(new[] { "Spacing30", "Vertical" });
        fadingGrid.Children.Add(controlsPanel);

        var buttonGrid = new StackPanel
        {
            Name = "ButtonGrid",
            HorizontalAlignment = HorizontalAlignment.Center,
            Width = 270
        };
        buttonGrid.Classes.AddRange(new[] { "Spacing30", "Horizontal" });
        // Registered by name, like the other named elements, so it can be found through this
        // control's name scope once that scope is attached.
        nameScope.Register("ButtonGrid", buttonGrid);
        controlsPanel.Children.Add(buttonGrid);

        // Hold is enabled by SingleCallStateEnabledConverter and shown by the state multi-binding,
        // both keyed by "HoldButton". Resume below has only the visibility binding.
        var holdButton = CreateCallButton("Gray", "Size70", "Calls[0].HoldBtnCommand", AppResources.A11yHoldCall);
        holdButton.Bind(TemplatedControl.BackgroundProperty, CreateBinding("Calls[0].HoldState", "ButtonSelectedColourConverter"));
        holdButton.Bind(InputElement.IsEnabledProperty, CreateBinding("Calls[0].State", "SingleCallStateEnabledConverter", "HoldButton"));
        holdButton.Bind(Visual.IsVisibleProperty, CreateStateBinding("HoldButton"));
        holdButton.Content = CreateIcon("pause_regular");
        buttonGrid.Children.Add(holdButton);

        var resumeButton = CreateCallButton("Gray", "Size70", "Calls[0].ResumeBtnCommand", AppResources.A11yResumeCall);
        resumeButton.Bind(TemplatedControl.BackgroundProperty, CreateBinding("Calls[0].HoldState", "ButtonSelectedColourConverter"));
        resumeButton.Bind(Visual.IsVisibleProperty, CreateStateBinding("ResumeButton"));
        resumeButton.Content = CreateIcon("play_regular");
        buttonGrid.Children.Add(resumeButton);

        // Unmute and mute share MuteBtnCommand. Unmute is visible while MuteState is true and mute
        // while it goes through BooleanInvertConverter, so pressing either one flips MuteState and
        // swaps which button is visible.
        var unmuteButton = CreateCallButton("Gray", "Size70", "Calls[0].MuteBtnCommand", AppResources.A11yUnmuteCall);
        unmuteButton.Bind(Visual.IsVisibleProperty, CreateBinding("Calls[0].MuteState"));
        // The MuteUnmute hot key is attached only to the unmute button. Mute has no hot key
        // binding.
        unmuteButton.Bind(Button.HotKeyProperty, CreateBinding("MuteUnmute", "KeyEnabledConverter"));
        unmuteButton.Bind(InputElement.IsEnabledProperty, CreateStateBinding("MuteButton"));
        unmuteButton.Content = CreateIcon("mic_off_regular", new ImmutableSolidColorBrush(0xFFB22222));
        buttonGrid.Children.Add(unmuteButton);

        var muteButton = CreateCallButton("Gray", "Size70", "Calls[0].MuteBtnCommand", AppResources.A11yMuteCall);
        muteButton.Name = "SingleCallMuteUnmute";
        nameScope.Register("SingleCallMuteUnmute", muteButton);
        muteButton.Bind(Visual.IsVisibleProperty, CreateBinding("Calls[0].MuteState", "BooleanInvertConverter"));
        muteButton.Bind(TemplatedControl.BackgroundProperty, CreateBinding("Calls[0].MuteState", "ButtonSelectedColourConverter"));
        muteButton.Bind(InputElement.IsEnabledProperty, CreateStateBinding("MuteButton"));
        muteButton.Content = CreateIcon("mic_on_regular");
        buttonGrid.Children.Add(muteButton);

        // The speaker pair works like the mute pair: one command, with visibility split on
        // SpeakerState directly and through BooleanInvertConverter. The registered name belongs to
        // the variant shown while SpeakerState is true.
        var speakerOffButton = CreateCallButton("Gray", "Size70", "SpeakerBtnCommand", AppResources.A11ySpeakerOff);
        speakerOffButton.Name = "SingleCallMuteSpeaker";
        nameScope.Register("SingleCallMuteSpeaker", speakerOffButton);
        speakerOffButton.Bind(Visual.IsVisibleProperty, CreateBinding("SpeakerState"));
        speakerOffButton.Bind(TemplatedControl.BackgroundProperty, CreateBinding("SpeakerState", "ButtonSelectedColourConverter"));
        speakerOffButton.Bind(InputElement.IsEnabledProperty, CreateBinding("Calls[0].State", "SingleCallStateEnabledConverter", "SpeakerButton"));
        speakerOffButton.Content = CreateIcon("headphones_regular");
        buttonGrid.Children.Add(speakerOffButton);

        var speakerOnButton = CreateCallButton("Gray", "Size70", "SpeakerBtnCommand", AppResources.A11ySpeakerOn);
        speakerOnButton.Bind(Visual.IsVisibleProperty, CreateBinding("SpeakerState", "BooleanInvertConverter"));
        speakerOnButton.Bind(TemplatedControl.BackgroundProperty, CreateBinding("SpeakerState", "ButtonSelectedColourConverter"));
        // As with mute, only one button of the speaker pair carries the hot key, here bound from
        // MuteSpeaker.
        speakerOnButton.Bind(Button.HotKeyProperty, CreateBinding("MuteSpeaker", "KeyEnabledConverter"));
        speakerOnButton.Bind(InputElement.IsEnabledProperty, CreateBinding("Calls[0].State", "SingleCallStateEnabledConverter", "SpeakerButton"));
        speakerOnButton.Content = CreateIcon("speaker_regular");
        buttonGrid.Children.Add(speakerOnButton);

        var recordRow = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Width = 270
        };
        recordRow.Classes.AddRange(new[] { "Spacing30", "Horizontal" });
        controlsPanel.Children.Add(recordRow);

        // Start and stop recording both send ShowMoreOptionsCommand with the parameter "Record".
        // They differ only in look and in which value of RecordState shows them.
        var startRecordButton = CreateCallButton("Gray", "Size70", "Calls[0].ShowMoreOptionsCommand", AppResources.A11yStartRecord);
        startRecordButton.CommandParameter = "Record";
        startRecordButton.Bind(Visual.IsVisibleProperty, CreateBinding("Calls[0].RecordState", "BooleanInvertConverter"));
        // OneWay makes the binding only read call state into IsEnabled and never push a value
        // back.
        startRecordButton.Bind(InputElement.IsEnabledProperty, CreateStateBinding("RecordButton", BindingMode.OneWay));
        startRecordButton.Content = CreateIcon("record_regular", iconClass: "IconSize40");
        recordRow.Children.Add(startRecordButton);

        var stopRecordButton = CreateCallButton("EndCall", "Size70", "Calls[0].ShowMoreOptionsCommand", AppResources.A11yStopRecord);
        stopRecordButton.CommandParameter = "Record";
        stopRecordButton.Bind(Visual.IsVisibleProperty, CreateBinding("Calls[0].RecordState"));
        stopRecordButton.Bind(InputElement.IsEnabledProperty, CreateStateBinding("RecordButton", BindingMode.OneWay));
        stopRecordButton.Content = CreateIcon("record_regular", new ImmutableSolidColorBrush(Colors.White));
        recordRow.Children.Add(stopRecordButton);

        var transferButton = CreateCallButton("Gray", "Size70", "Calls[0].HideShowTransferCommand", AppResources.A11yBlindTransfer);
        transferButton.Bind(InputElement.IsEnabledProperty, CreateStateBinding("TransferButton"));
        transferButton.Content = CreateIcon("arrow_trending_regular", iconClass: "IconSize40");
        recordRow.Children.Add(transferButton);

        var attnTransferButton = CreateCallButton("Gray", "Size70", "Calls[0].HideShowAttnTransferCommand", AppResources.A11yAttendedTransfer);
        attnTransferButton.Bind(InputElement.IsEnabledProperty, CreateStateBinding("AttnTransferButton"));
        var attnTransferIcons = new StackPanel { Orientation = Orientation.Horizontal };
        // Two 24 by 24 arrows side by side set attended transfer apart from blind transfer, which
        // shows a single arrow on the button before it.
        for (var index = 0; index < 2; index++)
        {
            var arrowIcon = CreateIcon("arrow_trending_regular");
            arrowIcon.Height = 24;
            arrowIcon.Width = 24;
            attnTransferIcons.Children.Add(arrowIcon);
        }
        attnTransferButton.Content = attnTransferIcons;
        recordRow.Children.Add(attnTransferButton);

        var optionsRow = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Width = 270
        };
        optionsRow.Classes.AddRange(new[] { "Spacing30", "Horizontal" });
        controlsPanel.Children.Add(optionsRow);

        var dialpadButton = CreateCallButton("Gray", "Size70", "Calls[0].HideShowDTMFCommand", AppResources.A11yOpenKeypad);
        dialpadButton.Bind(TemplatedControl.BackgroundProperty, CreateBinding("Calls[0].DTMFState", "ButtonSelectedColourConverter"));
        dialpadButton.Bind(InputElement.IsEnabledProperty, CreateStateBinding("DialpadButton"));
        dialpadButton.Content = CreateIcon("dialpad_regular", iconClass: "IconSize40");
        optionsRow.Children.Add(dialpadButton);

        var videoButton = CreateCallButton("Gray", "Size70", "Calls[0].AddVideoCommand", AppResources.A11yStartVideo);
        videoButton.Bind(TemplatedControl.BackgroundProperty, CreateBinding("Calls[0].VideoState", "ButtonSelectedColourConverter"));
        videoButton.Bind(InputElement.IsEnabledProperty, CreateStateBinding("VideoButton", BindingMode.OneWay));
        var videoIcon = new PathIcon();
        // The icon geometry is bound rather than fixed. AddVideoConverter picks the path data from
        // VideoState, so the same button can show different icons.
        videoIcon.Bind(PathIcon.DataProperty, CreateBinding("Calls[0].VideoState", "AddVideoConverter"));
        videoButton.Content = videoIcon;
        optionsRow.Children.Add(videoButton);

        var addCallButton = CreateCallButton("Gray", "Size70", "Calls[0].AddCallCommand", AppResources.A11yAddCall);
        addCallButton.Bind(InputElement.IsEnabledProperty, CreateStateBinding("MoreButton"));
        addCallButton.Content = CreateIcon("call_add_regular");
        optionsRow.Children.Add(addCallButton);

        // answer and hang up
        var answerRow = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Top
        };
        answerRow.Classes.AddRange(new[] { "Spacing10", "Horizontal" });
        Grid.SetRow(answerRow, 1);
        controlsPanel.Children.Add(answerRow);

        var answerButton = CreateCallButton("AnswerCall", "Size70", "Calls[0].AnswerCallCommand", AppResources.AnswerCall);
        // Answer, answer with video and forward are shown only when the state converter allows
        // each one by name. This lets the row change between an incoming call and a call in
        // progress.
        answerButton.Bind(Visual.IsVisibleProperty, CreateStateBinding("AnswerCallButton", BindingMode.OneWay));
        answerButton.Content = CreateIcon("phone_regular", new ImmutableSolidColorBrush(Colors.White), "IconSize40");
        answerRow.Children.Add(answerButton);

        var answerVideoButton = CreateCallButton("AnswerCall", "Size70", "Calls[0].AnswerVideoCommand", AppResources.A11yAnswerVideo);
        answerVideoButton.Bind(Visual.IsVisibleProperty, CreateStateBinding("AnswerVideoButton", BindingMode.OneWay));
        answerVideoButton.Content = CreateIcon("video_regular", new ImmutableSolidColorBrush(Colors.White), "IconSize40");
        answerRow.Children.Add(answerVideoButton);

        var forwardButton = CreateCallButton("Blue", "Size70", "Calls[0].HideShowForwardCommand", AppResources.A11yForwardCall);
        forwardButton.Bind(Visual.IsVisibleProperty, CreateStateBinding("ForwardButton", BindingMode.OneWay));
        forwardButton.Content = CreateIcon("call_forward_regular", new ImmutableSolidColorBrush(Colors.White), "IconSize40");
        answerRow.Children.Add(forwardButton);

        // End call has no visibility or enabled binding of its own, so it shows whenever the
        // controls panel is visible.
        var endCallButton = CreateCallButton("EndCall", "Size70", "Calls[0].EndCallCommand", AppResources.A11yHangUp);
        endCallButton.HorizontalAlignment = HorizontalAlignment.Center;
        endCallButton.Content = CreateIcon("call_end_regular", new ImmutableSolidColorBrush(Colors.White), "IconSize40");
        answerRow.Children.Add(endCallButton);

        // The scope is attached only after every name is registered. Completing it then stops any
        // further names from being added.
        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Builds one number entry row: a 250-wide text box two-way bound by the default mode to
    /// numberPath, and a small 45-size button running commandPath. The whole row is visible only
    /// while modePath is true.
    /// </summary>
    private StackPanel CreateNumberEntryPanel(string modePath, string numberPath, string fieldName,
        string buttonClass, string commandPath, string buttonName, string iconKey)
    {
        var panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center };
        panel.Classes.AddRange(new[] { "Spacing20", "Horizontal" });
        panel.Bind(Visual.IsVisibleProperty, CreateBinding(modePath));

        var numberBox = new TextBox { Width = 250 };
        numberBox.Classes.Add("MGrayTextBoxStyle");
        numberBox.Bind(TextBox.TextProperty, CreateBinding(numberPath));
        AutomationProperties.SetName(numberBox, fieldName);
        panel.Children.Add(numberBox);

        var button = CreateCallButton(buttonClass, "Size45", commandPath, buttonName);
        var icon = CreateIcon(iconKey, new ImmutableSolidColorBrush(Colors.White));
        // A 20 by 20 icon fits the 45-size button, where the main buttons use size 70.
        icon.Height = 20;
        icon.Width = 20;
        button.Content = icon;
        panel.Children.Add(button);

        return panel;
    }

    /// <summary>
    /// The button's classes are the colour class, then ButtonStyle, then the size class. The
    /// command is bound by path, and the automation name gives screen readers a label, since most
    /// buttons hold only an icon.
    /// </summary>
    private Button CreateCallButton(string colourClass, string sizeClass, string commandPath, string automationName)
    {
        var button = new Button();
        button.Classes.AddRange(new[] { colourClass, "ButtonStyle", sizeClass });
        button.Bind(Button.CommandProperty, CreateBinding(commandPath));
        AutomationProperties.SetName(button, automationName);
        return button;
    }

    /// <summary>
    /// Path data comes from a resource key. Foreground and extra class are applied only when given,
    /// so otherwise the icon's look is left to styles.
    /// </summary>
    private PathIcon CreateIcon(string dataKey, IBrush? foreground = null, string? iconClass = null)
    {
        var icon = new PathIcon();
        icon.SetValue(PathIcon.DataProperty, FindStaticResource(dataKey));
        if (foreground != null)
            icon.Foreground = foreground;
        if (iconClass != null)
            icon.Classes.Add(iconClass);
        return icon;
    }

    /// <summary>
    /// Makes a ReflectionBinding, which resolves the path at runtime against the data context. A
    /// converter key is looked up at once. If it finds nothing, the binding has no converter. If it
    /// finds a resource that isn't an IValueConverter, the cast throws InvalidCastException.
    /// </summary>
    private ReflectionBinding CreateBinding(string path, string? converterKey = null, object? converterParameter = null,
        BindingMode mode = BindingMode.Default)
    {
        var binding = new ReflectionBinding
        {
            Path = path,
            ConverterParameter = converterParameter,
            Mode = mode
        };
        if (converterKey != null)
            binding.Converter = (IValueConverter?)FindStaticResource(converterKey);
        return binding;
    }

    /// <summary>
    /// Shared by every state-driven button. It passes Calls[0].State and Calls[0].CallList to
    /// SingleCallStateVisibilityConverter, with the button name as parameter, for example
    /// "MuteButton". The same helper feeds IsVisible on some buttons and IsEnabled on others.
    /// </summary>
    private MultiBinding CreateStateBinding(string buttonName, BindingMode mode = BindingMode.Default) =>
        CreateMultiBinding("SingleCallStateVisibilityConverter", buttonName, mode, "Calls[0].State", "Calls[0].CallList");

    /// <summary>
    /// Each path becomes a plain child binding with no converter, added in the given order. The
    /// converter then receives its values in that same order. A missing converter key leaves
    /// Converter null, and a resource of another type throws on the cast.
    /// </summary>
    private MultiBinding CreateMultiBinding(string converterKey, object? converterParameter, BindingMode mode,
        params string[] paths)
    {
        var binding = new MultiBinding
        {
            Converter = (IMultiValueConverter?)FindStaticResource(converterKey),
            ConverterParameter = converterParameter,
            Mode = mode
        };
        foreach (var path in paths)
            binding.Bindings.Add(CreateBinding(path));
        return binding;
    }

    /// <summary>
    /// Searches this control's resource lookup chain first, then falls back to the current
    /// application's resources. It returns null when neither has the key or when there is no
    /// current application.
    /// </summary>
    private object? FindStaticResource(string key)
    {
        if (this.TryFindResource(key, out var value))
            return value;
        return Application.Current?.FindResource(key);
    }
}

/// <summary>
/// Used by PopulateLayout through a value converter that fills the avatar name from the called
/// party string.
/// </summary>
public static class AvatarInitials
{
    /// <summary>
    /// Null or empty input returns an empty string. Letters are used as they appear, with no change
    /// of case, so "ann lee" gives "al".
    /// </summary>
    public static string TextForIdentity(string? identity)
    {
        if (string.IsNullOrEmpty(identity))
            return "";
        
        // Splits on spaces and drops empty words, so "Ann  Lee" gives ["Ann", "Lee"]. A name that is
        // only spaces also reaches here, since IsNullOrEmpty does not catch whitespace.
        string[] split = identity.Split(" ", StringSplitOptions.RemoveEmptyEntries);
        // Takes the first letter of at most the first three words: "Mary Ann Lee Smith" gives
        // "MAL", "Ann Lee" gives "AL", "Ann" gives "A". A name of only spaces gives no words,
        // so the default arm returns an empty string.
        return split.Length switch
        {
            >= 3 => string.Concat(split[0][0], split[1][0], split[2][0]),
            2 => string.Concat(split[0][0], split[1][0]),
            1 => split[0][0].ToString(),
            _ => ""
        };
    }
}
