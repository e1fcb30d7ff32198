/*
 * Builds the whole single-call tablet view in code. The view shows a caller header and a stack of
 * call controls, and every control is bound by path to the first call in the DataContext's Calls
 * list. BuildLayout installs the local converter resources, creates the root grid and calls the
 * section builders. Those builders share a few helpers: CallButton, Icon and HorizontalGroup shape
 * the controls, and PathBinding and StateBinding create bindings whose converters are fetched
 * through Resource. Resources must be assigned before any builder runs, and the NameScope must not
 * be completed until every Named call has registered its element.
 */
using System;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Automation;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using welvorix.services.interfaces;
using welvorix.avalonia.Resources.Languages;
using System.Collections.Generic;


namespace welvorix.avalonia
{
    public partial class SingleCallTablet : UserControl
    {
        /// <summary>
        /// Paths into the first entry of the first call's CallList. They are shared by the avatar,
        /// the icon visibility binding and the title, so all of them read the same party.
        /// </summary>
        private const string CalledParty = "Calls[0].CallList[0].calledPartyString";
        private const string ContactId = "Calls[0].CallList[0].contactId";

        /// <summary>
        /// One immutable brush shared by every white icon, so icons do not each allocate their own.
        /// </summary>
        private static readonly IBrush White = new ImmutableSolidColorBrush(0xFFFFFFFF);

        /// <summary>
        /// Keys that BuildLayout registers as deferred resources on this control. Each key has to
        /// be handled by CreateResource, and any key that has no arm there falls through to the
        /// geometry arm.
        /// </summary>
        private static readonly string[] LocalResourceKeys =
        {
            "ButtonSelectedColourConverter",
            "KeyEnabledConverter",
            "IncallBtnColorConverter",
            "CallStateConverter",
            "ContactIdIconVisibilityConverter",
            "SingleCallConverter",
            "SingleCallStateEnabledConverter",
            "SingleCallStateVisibilityConverter",
            "AvatarInitialsTextConverter",
            "ContactIdToImageConverter",
            "ContactIdVisibilityConverter",
            "IncomingCallState",
            "BooleanInvertConverter",
            "AddVideoConverter",
            "ClipGeometry"
        };

        /// <summary>
        /// Builds one entry of LocalResourceKeys; the clip matches the 60-pixel avatar.
        /// </summary>
        private static object CreateResource(string key) => key switch
        {
            "ButtonSelectedColourConverter" => new ButtonSelectedColourConverter(),
            "KeyEnabledConverter" => new KeyEnabledConverter(),
            "IncallBtnColorConverter" => new IncallBtnColorConverter(),
            "CallStateConverter" => new CallStateConverter(),
            "ContactIdIconVisibilityConverter" => new ContactIdIconVisibilityConverter(),
            "SingleCallConverter" => new SingleCallConverter(),
            "SingleCallStateEnabledConverter" => new SingleCallStateEnabledConverter(),
            "SingleCallStateVisibilityConverter" => new SingleCallStateVisibilityConverter(),
            "AvatarInitialsTextConverter" => new AvatarInitialsTextConverter(),
            "ContactIdToImageConverter" => new ContactIdToImageConverter(),
            "ContactIdVisibilityConverter" => new ContactIdVisibilityConverter(),
            "IncomingCallState" => new IncomingCallState(),
            "BooleanInvertConverter" => new BooleanInvertConverter(),
            "AddVideoConverter" => new AddVideoConverter(),
            _ => new EllipseGeometry { Rect = new Rect(0, 0, 60, 60) }
        };

        /// <summary>
        /// Assembles the view: local resources first, then the root grid and its single stacked
        /// column, and finally the name scope.
        /// </summary>
        private void BuildLayout()
        {
            // Collects the elements that Named registers while the sections are built. It is
            // attached and completed only at the end of the method.
            var nameScope = new NameScope();

            var resources = new ResourceDictionary();
            // AddDeferred stores a factory instead of an object, so each converter is created only
            // on its first lookup. Because C# gives every foreach iteration its own key variable,
            // each lambda captures its own key. For example, the lambda added for "ClipGeometry"
            // later hits CreateResource's default arm.
            foreach (var key in LocalResourceKeys)
            {
                resources.AddDeferred(key, _ => CreateResource(key));
            }
            // Must run before any PathBinding, StateBinding or Resource call, since those fetch
            // converters with FindResource starting from this control.
            Resources = resources;

            var root = new Grid { Classes = { "DesktopMargin" } };
            // A multi-binding on three inputs, so a change to the Calls collection, its Count or
            // BaseTrigger re-runs SingleCallConverter with "singlecall" and updates whether the
            // whole view is shown.
            root.Bind(IsVisibleProperty, StateBinding("SingleCallConverter", "singlecall", BindingMode.Default, "Calls", "Calls.Count", "BaseTrigger"));
            Content = root;

            var fadingGrid = Named(nameScope, "FadingGrid", new StackPanel
            {
                Classes = { "Spacing30", "Vertical" },
                VerticalAlignment = VerticalAlignment.Top
            });
            // The root grid has no row definitions, so row 0 is the single implicit row that holds
            // this panel.
            Grid.SetRow(fadingGrid, 0);
            root.Children.Add(fadingGrid);

            fadingGrid.Children.Add(BuildCallerHeader());
            fadingGrid.Children.Add(BuildCallControls(nameScope));

            // Attaches the scope to this control and then seals it. Complete comes last because
            // every Named registration inside BuildCallControls and BuildIncomingRow has to happen
            // before the scope is completed.
            NameScope.SetNameScope(this, nameScope);
            nameScope.Complete();
        }

        /// <summary>
        /// Stacks the avatar above the called party name, with the call state text and the running
        /// call timer side by side beneath it.
        /// </summary>
        private Control BuildCallerHeader()
        {
            // Image size 60 with corner radius 30 gives a circle. That matches the 60 by 60
            // ellipse that CreateResource builds for ClipGeometry.
            var avatar = new AvatarView
            {
                AvatarFontSize = 30,
                HorizontalAlignment = HorizontalAlignment.Center,
                AvatarImageRadius = new CornerRadius(30),
                AvatarImageSize = 60,
                AvatarLabelMargin = new Thickness(0),
                AvatarPathIconMargin = new Thickness(0),
                AvatarPathIconSize = 32
            };
            avatar.Bind(AvatarView.AvatarNameProperty, PathBinding(CalledParty, "AvatarInitialsTextConverter"));
            avatar.Bind(AvatarView.AvatarImageProperty, PathBinding(ContactId, "ContactIdToImageConverter", mode: BindingMode.OneWay));
            // Image and initials both pass the contact id to ContactIdVisibilityConverter. Only
            // the parameter, "CalledPartyImage" or "CalledPartyInitials", tells the converter
            // which of the two it is answering for.
            avatar.Bind(AvatarView.AvatarImageVisibilityProperty, PathBinding(ContactId, "ContactIdVisibilityConverter", "CalledPartyImage"));
            avatar.Bind(AvatarView.AvatarLabelVisibilityProperty, PathBinding(ContactId, "ContactIdVisibilityConverter", "CalledPartyInitials"));
            // SetValue assigns the resource object fetched now, not a dynamic reference. A later
            // change to the resource is not seen.
            avatar.SetValue(AvatarView.AvatarClipGeometryProperty, Resource("ClipGeometry"));
            avatar.SetValue(AvatarView.AvatarPathIconDataProperty, Resource("person_regular"));
            // Passes a null parameter. The converter receives the contact id and the called party
            // string in that order.
            avatar.Bind(AvatarView.AvatarPathIconVisibilityProperty, StateBinding("ContactIdIconVisibilityConverter", null, BindingMode.Default, ContactId, CalledParty));

            var title = new TextBlock
            {
                Classes = { "DTitleTextStyle", "NoWrap" },
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 24,
                MaxHeight = 30
            };
            title.Bind(TextBlock.TextProperty, PathBinding(CalledParty));

            var state = new TextBlock { Classes = { "DBodyTextStyle", "NoWrap" } };
            // State and account name go to CallStateConverter in that order to produce the status
            // text.
            state.Bind(TextBlock.TextProperty, StateBinding("CallStateConverter", null, BindingMode.Default, "Calls[0].State", "Calls[0].AccountName"));

            var timer = new Label { Classes = { "DBodyTextStyle" } };
            timer.Bind(ContentControl.ContentProperty, PathBinding("Calls[0].inCallTimeString"));

            return new StackPanel
            {
                Classes = { "Spacing20", "Vertical" },
                HorizontalAlignment = HorizontalAlignment.Center,
                Children =
                {
                    avatar,
                    new StackPanel
                    {
                        Classes = { "Spacing5", "Vertical" },
                        Children =
                        {
                            title,
                            new StackPanel
                            {
                                Classes = { "Spacing20", "Horizontal" },
                                HorizontalAlignment = HorizontalAlignment.Center,
                                Children = { state, timer }
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Orders the lower half of the view from top to bottom: DTMF panel, forward entry, in-call
        /// rows, an empty placeholder and the incoming-call row. Each is hidden or shown by its own
        /// binding.
        /// </summary>
        private Control BuildCallControls(NameScope nameScope)
        {
            var controls = new StackPanel { Classes = { "Spacing20", "Vertical" }, MinHeight = 200 };

            controls.Children.Add(BuildDtmfPanel());
            // Forward entry row. It appears when ForwardMode is true, and its small blue button
            // runs ForwardBtnCommand.
            controls.Children.Add(NumberEntryRow("Calls[0].ForwardMode", "Calls[0].ForwardNumber",
                CallButton("Blue", "Size35", "Calls[0].ForwardBtnCommand", AppResources.A11yForwardCall, Icon("call_forward_regular", White, 20))));

            var inCall = new StackPanel { Orientation = Orientation.Vertical, Classes = { "Spacing20" }, MinHeight = 165 };
            // IncomingCallState with the "DialPad" parameter decides whether the in-call rows
            // apply to the current call state.
            inCall.Bind(IsVisibleProperty, PathBinding("Calls[0].State", "IncomingCallState", "DialPad"));
            inCall.Children.Add(NumberEntryRow("Calls[0].AttnTransferMode", "Calls[0].AttendedTransferNumber",
                CallButton("AnswerCall", "Size35", "Calls[0].MakeAttendedTransferCallCommand", AppResources.A11yAttendedTransfer, Icon("phone_regular", White, 20))));
            inCall.Children.Add(NumberEntryRow("Calls[0].TransferMode", "Calls[0].BlindTransferNumber",
                CallButton("AnswerCall", "Size35", "Calls[0].TransferBtnCommand", AppResources.A11yBlindTransfer, Icon("arrow_trending_regular", White, 20))));
            inCall.Children.Add(BuildHoldMuteSpeakerRow(nameScope));
            inCall.Children.Add(BuildRecordTransferRow());
            inCall.Children.Add(BuildKeypadVideoRow());

            // Wrapping inCall in a host combines two conditions. Its own state binding and the
            // host's "not DTMFState" binding must both allow it, because a hidden parent hides the
            // child. The "!" prefix negates the boolean at the path.
            var inCallHost = new StackPanel { Children = { inCall } };
            inCallHost.Bind(IsVisibleProperty, PathBinding("!Calls[0].DTMFState"));
            controls.Children.Add(inCallHost);

            // Has the same MinHeight of 165 as inCall, and its visibility depends on the "Empty"
            // parameter instead of "DialPad".
            var empty = new StackPanel { Orientation = Orientation.Vertical, Classes = { "Spacing20" }, MinHeight = 165 };
            empty.Bind(IsVisibleProperty, PathBinding("Calls[0].State", "IncomingCallState", "Empty"));
            controls.Children.Add(empty);

            controls.Children.Add(BuildIncomingRow(nameScope));
            return controls;
        }

        /// <summary>
        /// Keypad panel: a "#" label beside a read-only field showing the digits entered so far,
        /// above the DTMF grid. The panel shows only while DTMFState is true, the opposite of the
        /// in-call host and the incoming row.
        /// </summary>
        private Control BuildDtmfPanel()
        {
            var digits = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                TextAlignment = TextAlignment.Center,
                FontSize = 20
            };
            digits.Bind(TextBlock.TextProperty, PathBinding("Calls[0].DTMFString"));
            digits.SetValue(TextBlock.FontFamilyProperty, Resource("FigtreeRegular"));
            digits.SetValue(TextBlock.ForegroundProperty, Resource("Obsidian"));

            var digitField = new Border
            {
                Width = 250,
                Height = 38,
                Background = new ImmutableSolidColorBrush(0xFFF5F5F5),
                CornerRadius = new CornerRadius(5),
                Child = digits
            };
            // The digit field is a Border around a TextBlock, so it gets an automation name for
            // screen readers.
            AutomationProperties.SetName(digitField, AppResources.A11yDtmfDigitField);

            var dtmfGrid = new DTMFGridTablet();
            // Binding DataContext to Calls[0] makes the DTMF grid's own bindings resolve against
            // the first call rather than against this view's DataContext.
            dtmfGrid.Bind(DataContextProperty, PathBinding("Calls[0]"));

            var panel = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Classes = { "Spacing10" },
                HorizontalAlignment = HorizontalAlignment.Center,
                Children =
                {
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Children =
                        {
                            new Label { Content = "#", VerticalAlignment = VerticalAlignment.Center },
                            digitField
                        }
                    },
                    dtmfGrid
                }
            };
            panel.Bind(IsVisibleProperty, PathBinding("Calls[0].DTMFState"));
            return panel;
        }

        /// <summary>
        /// Builds a 250-pixel number box beside an action button, shown only while the boolean at
        /// visiblePath is true. TextBox.Text binds two-way by default, so typed digits are written
        /// back to numberPath.
        /// </summary>
        private Control NumberEntryRow(string visiblePath, string numberPath, Button button)
        {
            var number = new TextBox { Classes = { "DGrayTextBoxStyle" }, Width = 250 };
            number.Bind(TextBox.TextProperty, PathBinding(numberPath));

            var row = new StackPanel
            {
                Classes = { "Spacing10", "Horizontal" },
                HorizontalAlignment = HorizontalAlignment.Center,
                Children = { number, button }
            };
            row.Bind(IsVisibleProperty, PathBinding(visiblePath));
            return row;
        }

        /// <summary>
        /// Builds three pairs of buttons: hold/resume, unmute/mute and speaker off/on. Within a
        /// pair, the two visibility bindings are complementary or state driven, so normally one
        /// button of each pair shows.
        /// </summary>
        private Control BuildHoldMuteSpeakerRow(NameScope nameScope)
        {
            var hold = CallButton("Gray", "Size50", "Calls[0].HoldBtnCommand", AppResources.A11yHoldCall, Icon("pause_regular"));
            // Hold is enabled through the single-value SingleCallStateEnabledConverter but made
            // visible through the multi-value CallStateBinding, both with the "HoldButton"
            // parameter.
            hold.Bind(TemplatedControl.BackgroundProperty, PathBinding("Calls[0].HoldState", "ButtonSelectedColourConverter"));
            hold.Bind(IsEnabledProperty, PathBinding("Calls[0].State", "SingleCallStateEnabledConverter", "HoldButton"));
            hold.Bind(IsVisibleProperty, CallStateBinding("HoldButton"));

            var resume = CallButton("Gray", "Size50", "Calls[0].ResumeBtnCommand", AppResources.A11yResumeCall, Icon("play_regular"));
            resume.Bind(TemplatedControl.BackgroundProperty, PathBinding("Calls[0].HoldState", "ButtonSelectedColourConverter"));
            resume.Bind(IsVisibleProperty, CallStateBinding("ResumeButton"));

            // Both mute buttons run MuteBtnCommand. MuteState alone decides which one is visible:
            // this red-icon one when it is true, the other when it is inverted.
            var unmute = CallButton("Gray", "Size50", "Calls[0].MuteBtnCommand", AppResources.A11yUnmuteCall,
                Icon("mic_off_regular", new ImmutableSolidColorBrush(0xFFB22222)));
            unmute.Bind(IsVisibleProperty, PathBinding("Calls[0].MuteState"));
            // The hot key is bound only on this button and on speakerOn. KeyEnabledConverter turns
            // the "MuteUnmute" path value into the key.
            unmute.Bind(Button.HotKeyProperty, PathBinding("MuteUnmute", "KeyEnabledConverter"));
            unmute.Bind(IsEnabledProperty, CallStateBinding("MuteButton"));

            // Registered by name so the element can be found through this view's name scope.
            var mute = Named(nameScope, "SingleCallMuteUnmute",
                CallButton("Gray", "Size50", "Calls[0].MuteBtnCommand", AppResources.A11yMuteCall, Icon("mic_on_regular")));
            mute.Bind(IsVisibleProperty, PathBinding("Calls[0].MuteState", "BooleanInvertConverter"));
            mute.Bind(TemplatedControl.BackgroundProperty, PathBinding("Calls[0].MuteState", "ButtonSelectedColourConverter"));
            mute.Bind(IsEnabledProperty, CallStateBinding("MuteButton"));

            // The speaker commands and SpeakerState are read from the view's DataContext itself,
            // not from Calls[0], unlike the mute and hold paths.
            var speakerOff = Named(nameScope, "SingleCallMuteSpeaker",
                CallButton("Gray", "Size50", "SpeakerBtnCommand", AppResources.A11ySpeakerOff, Icon("speaker_regular")));
            speakerOff.Bind(IsVisibleProperty, PathBinding("SpeakerState"));
            speakerOff.Bind(TemplatedControl.BackgroundProperty, PathBinding("SpeakerState", "ButtonSelectedColourConverter"));
            speakerOff.Bind(IsEnabledProperty, PathBinding("Calls[0].State", "SingleCallStateEnabledConverter", "SpeakerButton"));

            var speakerOn = CallButton("Gray", "Size50", "SpeakerBtnCommand", AppResources.A11ySpeakerOn, Icon("headphones_regular"));
            speakerOn.Bind(IsVisibleProperty, PathBinding("SpeakerState", "BooleanInvertConverter"));
            speakerOn.Bind(TemplatedControl.BackgroundProperty, PathBinding("SpeakerState", "ButtonSelectedColourConverter"));
            speakerOn.Bind(Button.HotKeyProperty, PathBinding("MuteSpeaker", "KeyEnabledConverter"));
            speakerOn.Bind(IsEnabledProperty, PathBinding("Calls[0].State", "SingleCallStateEnabledConverter", "SpeakerButton"));

            return HorizontalGroup(
                HorizontalGroup(hold, resume),
                HorizontalGroup(unmute, mute),
                HorizontalGroup(speakerOff, speakerOn));
        }

        /// <summary>
        /// Builds the row with the record toggle, blind transfer and attended transfer. Each
        /// transfer button toggles its matching entry row in BuildCallControls through a
        /// show-or-hide command.
        /// </summary>
        private Control BuildRecordTransferRow()
        {
            var startRecord = CallButton("Gray", "Size50", "Calls[0].ShowMoreOptionsCommand", AppResources.A11yStartRecord, Icon("record_regular"));
            // Start and stop both send "Record" to ShowMoreOptionsCommand. RecordState decides
            // which one is visible.
            startRecord.CommandParameter = "Record";
            startRecord.Bind(IsEnabledProperty, PathBinding("Calls[0].RecordState", "BooleanInvertConverter"));
            startRecord.Bind(IsVisibleProperty, PathBinding("Calls[0].RecordState", "BooleanInvertConverter"));

            var stopRecord = CallButton("EndCall", "Size50", "Calls[0].ShowMoreOptionsCommand", AppResources.A11yStopRecord, Icon("record_regular", White));
            stopRecord.CommandParameter = "Record";
            stopRecord.Bind(IsVisibleProperty, PathBinding("Calls[0].RecordState"));

            var record = HorizontalGroup(startRecord, stopRecord);
            // Enabling is applied to the group, not to each button. A disabled parent panel
            // disables both record buttons in Avalonia.
            record.Bind(IsEnabledProperty, CallStateBinding("RecordButton", BindingMode.OneWay));

            var transfer = CallButton("Gray", "Size50", "Calls[0].HideShowTransferCommand", AppResources.A11yBlindTransfer, Icon("arrow_trending_regular"));
            transfer.Bind(IsEnabledProperty, CallStateBinding("TransferButton"));

            // Content is two 16-pixel arrow icons side by side, which sets it apart from the
            // single-arrow blind transfer button.
            var attendedTransfer = CallButton("Gray", "Size50", "Calls[0].HideShowAttnTransferCommand", AppResources.A11yAttendedTransfer,
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Children =
                    {
                        Icon("arrow_trending_regular", size: 16),
                        Icon("arrow_trending_regular", size: 16)
                    }
                });
            attendedTransfer.Bind(IsEnabledProperty, CallStateBinding("AttnTransferButton"));

            return HorizontalGroup(record, transfer, attendedTransfer);
        }

        /// <summary>
        /// Builds the row with the keypad toggle, video and more options. The keypad's background
        /// follows DTMFState, the same flag that switches between the DTMF panel and the in-call
        /// rows.
        /// </summary>
        private Control BuildKeypadVideoRow()
        {
            var keypad = CallButton("Gray", "Size50", "Calls[0].HideShowDTMFCommand", AppResources.A11yOpenKeypad, Icon("dialpad_regular"));
            keypad.Bind(TemplatedControl.BackgroundProperty, PathBinding("Calls[0].DTMFState", "ButtonSelectedColourConverter"));
            keypad.Bind(IsEnabledProperty, CallStateBinding("DialpadButton"));

            var videoIcon = new PathIcon();
            // The video icon's geometry comes from AddVideoConverter on VideoState rather than
            // from a fixed resource, so the icon changes with the video state.
            videoIcon.Bind(PathIcon.DataProperty, PathBinding("Calls[0].VideoState", "AddVideoConverter"));

            var video = CallButton("Gray", "Size50", "Calls[0].AddVideoCommand", AppResources.A11yStartVideo, videoIcon);
            video.Bind(TemplatedControl.BackgroundProperty, PathBinding("Calls[0].VideoState", "ButtonSelectedColourConverter"));
            video.Bind(IsEnabledProperty, CallStateBinding("VideoButton", BindingMode.OneWay));

            // ShowSoundsCommand is resolved on the view's DataContext, not on the call.
            var more = CallButton("Gray", "Size50", "ShowSoundsCommand", AppResources.A11yMoreOptions, Icon("settings_regular"));
            more.Bind(IsEnabledProperty, CallStateBinding("MoreButton"));

            return HorizontalGroup(keypad, video, more);
        }

        /// <summary>
        /// Builds the row with answer, answer-with-video, forward and hang up. The row is hidden
        /// while the keypad is open.
        /// </summary>
        private Control BuildIncomingRow(NameScope nameScope)
        {
            var answer = Named(nameScope, "SingleCallAnswerKey",
                CallButton("AnswerCall", "Size50", "Calls[0].AnswerCallCommand", AppResources.AnswerCall, Icon("phone_regular", White)));
            answer.Bind(IsVisibleProperty, CallStateBinding("AnswerCallButton", BindingMode.OneWay));

            var answerVideo = CallButton("AnswerCall", "Size50", "Calls[0].AnswerVideoCommand", AppResources.A11yAnswerVideo, Icon("video_regular", White));
            answerVideo.Bind(IsVisibleProperty, CallStateBinding("AnswerVideoButton", BindingMode.OneWay));

            var forward = CallButton("Blue", "Size50", "Calls[0].HideShowForwardCommand", AppResources.A11yForwardCall, Icon("call_forward_regular", White));
            forward.Bind(IsVisibleProperty, CallStateBinding("ForwardButton", BindingMode.OneWay));

            // The decline button has no visibility binding of its own. It shows whenever the row
            // shows.
            var decline = Named(nameScope, "SingleCallDeclineKey",
                CallButton("EndCall", "Size50", "Calls[0].EndCallCommand", AppResources.A11yHangUp, Icon("call_end_regular", White)));
            decline.HorizontalAlignment = HorizontalAlignment.Center;

            var row = new StackPanel
            {
                Classes = { "Spacing20", "Horizontal" },
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                Children = { answer, answerVideo, forward, decline }
            };
            row.Bind(IsVisibleProperty, PathBinding("!Calls[0].DTMFState"));
            return row;
        }

        /// <summary>
        /// Lays out the given controls in order, horizontally centred with Spacing30. Groups nest,
        /// as in BuildHoldMuteSpeakerRow.
        /// </summary>
        private static StackPanel HorizontalGroup(params Control[] children)
        {
            var panel = new StackPanel
            {
                Classes = { "Spacing30", "Horizontal" },
                HorizontalAlignment = HorizontalAlignment.Center
            };
            panel.Children.AddRange(children);
            return panel;
        }

        /// <summary>
        /// Applies the colour class, "ButtonStyle" and the size class, then binds Command by path
        /// against the current DataContext. The automation name gives the icon-only button a spoken
        /// label.
        /// </summary>
        private Button CallButton(string colourClass, string sizeClass, string commandPath, string automationName, object content)
        {
            var button = new Button
            {
                Classes = { colourClass, "ButtonStyle", sizeClass },
                Content = content
            };
            button.Bind(Button.CommandProperty, PathBinding(commandPath));
            AutomationProperties.SetName(button, automationName);
            return button;
        }

        /// <summary>
        /// A NaN size means no explicit size, so the icon keeps its styled dimensions. A null
        /// foreground likewise leaves the styled colour in place.
        /// </summary>
        private PathIcon Icon(string dataKey, IBrush? foreground = null, double size = double.NaN)
        {
            var icon = new PathIcon();
            icon.SetValue(PathIcon.DataProperty, Resource(dataKey));
            if (foreground != null)
            {
                icon.Foreground = foreground;
            }
            if (!double.IsNaN(size))
            {
                icon.Height = size;
                icon.Width = size;
            }
            return icon;
        }

        /// <summary>
        /// Sets Name and registers the element in the given scope. The scope must not be completed
        /// yet.
        /// </summary>
        private static T Named<T>(NameScope nameScope, string name, T element) where T : StyledElement
        {
            element.Name = name;
            nameScope.Register(name, element);
            return element;
        }

        /// <summary>
        /// FindResource starts at this control, so the deferred local keys in LocalResourceKeys are
        /// found here and their factories run on first lookup.
        /// </summary>
        private object Resource(string key) => this.FindResource(key)!;

        /// <summary>
        /// ReflectionBinding resolves the path by reflection at run time. The converter is looked
        /// up now and cast, so a converterKey whose resource is not an IValueConverter throws
        /// InvalidCastException here.
        /// </summary>
        private ReflectionBinding PathBinding(string path, string? converterKey = null, object? parameter = null, BindingMode mode = BindingMode.Default)
        {
            var binding = new ReflectionBinding { Path = path, Mode = mode, ConverterParameter = parameter };
            if (converterKey != null)
            {
                binding.Converter = (IValueConverter)Resource(converterKey);
            }
            return binding;
        }

        /// <summary>
        /// Shared state binding for the call buttons. It passes the first call's State and
        /// CallList, in that order, to SingleCallStateVisibilityConverter, with the button name as
        /// the parameter. Callers bind it to IsVisible or IsEnabled.
        /// </summary>
        private MultiBinding CallStateBinding(string parameter, BindingMode mode = BindingMode.Default)
        {
            return StateBinding("SingleCallStateVisibilityConverter", parameter, mode, "Calls[0].State", "Calls[0].CallList");
        }

        /// <summary>
        /// Adds one plain ReflectionBinding per path, in the order given. The converter receives
        /// the values in that same order, and any one changing re-evaluates the binding.
        /// </summary>
        private MultiBinding StateBinding(string converterKey, object? parameter, BindingMode mode, params string[] paths)
        {
            var binding = new MultiBinding
            {
                Converter = (IMultiValueConverter)Resource(converterKey),
                ConverterParameter = parameter,
                Mode = mode
            };
            foreach (var path in paths)
            {
                binding.Bindings.Add(new ReflectionBinding { Path = path });
            }
            return binding;
        }
    }
}
