/*
 * Builds the dial pad's control tree in code rather than markup. One Panel holds two overlapping
 * layouts: a full layout (logo or contacts list, number display, keypad and call-mode buttons) and
 * a compact dial layout. Bindings on FullLayoutVisible make sure only one of them shows at a time.
 * Both layouts use the same DialKeys table and the same builder methods. Only the full layout
 * passes a NameScope, and that argument acts as the switch that registers control names and adds
 * the extra automation overrides. Every ReflectionBinding resolves its path against the
 * DataContext, and every resource lookup checks the control's own resources before the
 * application's.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using welvorix.avalonia.Resources.Languages;

namespace welvorix.avalonia;

public partial class DialPad : UserControl
{
    /// <summary>
    /// Each inner array is one keypad row of three keys. Each key holds the digit used as the
    /// button's CommandParameter and label, the letters shown under it, and the automation name.
    /// Four rows fill grid rows 1 to 4 of the compact layout.
    /// </summary>
    private static readonly (string Digit, string Letters, string Name)[][] DialKeys =
    {
        new[] { ("1", "", "one"), ("2", "ABC", "two"), ("3", "DEF", "three") },
        new[] { ("4", "GHI", "four"), ("5", "JKL", "five"), ("6", "MNO", "six") },
        new[] { ("7", "PQRS", "seven"), ("8", "TUV", "eight"), ("9", "WXYZ", "nine") },
        new[] { ("*", "", "asterisk"), ("0", "+", "zero"), ("#", "", "hash") },
    };

    /// <summary>
    /// AddViewResources runs first because the builders call LookupResource and FindConverter while
    /// they build, so the resources must already exist. Complete is called only after both layouts
    /// have made all their Register calls.
    /// </summary>
    private void InitializeComponent()
    {
        AddViewResources();
        var nameScope = new NameScope();

        var root = new Panel();
        root.Children.Add(BuildCallLayout(nameScope));
        root.Children.Add(BuildDialLayout());
        Content = root;

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    private Grid BuildCallLayout(NameScope nameScope)
    {
        // Row 0 takes the remaining height and is shared by the logo and the contacts list. The
        // fixed 410-pixel row holds the keypad.
        var layout = new Grid
        {
            RowDefinitions = new RowDefinitions("*,410"),
            Margin = new Thickness(10),
        };
        // The compact layout binds to "!FullLayoutVisible", so exactly one of the two layouts is
        // visible.
        layout.Bind(Visual.IsVisibleProperty, new ReflectionBinding { Path = "FullLayoutVisible" });

        var logo = new Image
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 4, 0, 0),
            Opacity = 0.2,
            Width = 300,
            Height = 180,
        };
        // The logo and the contacts list sit in the same cell, so the logo uses the inverted
        // ContactsVisible and they take turns.
        logo.Bind(Visual.IsVisibleProperty, new ReflectionBinding
        {
            Path = "ContactsVisible",
            Converter = FindConverter("BooleanInvertConverter"),
        });
        Grid.SetRow(logo, 0);
        // LogoTrigger is a second source, so changing it re-runs the converter even when
        // Config.LogoImage has not changed. The "Logo" parameter is passed on to the converter.
        logo.Bind(Image.SourceProperty, new MultiBinding
        {
            Converter = LookupResource("AvatarImageSourceTrigger") as IMultiValueConverter,
            ConverterParameter = "Logo",
            Bindings =
            {
                new ReflectionBinding { Path = "Config.LogoImage" },
                new ReflectionBinding { Path = "LogoTrigger" },
            },
        });
        layout.Children.Add(logo);

        // The background colour has alpha 0x00, which makes it fully transparent.
        var contactsList = new AccessibleListBox
        {
            Name = "MessageContactsList",
            Background = new ImmutableSolidColorBrush(0x00FFFFFFu),
            Margin = new Thickness(0, 0, 0, 10),
            ItemTemplate = CreateContactItemTemplate(),
        };
        nameScope.Register("MessageContactsList", contactsList);
        contactsList.Classes.Add("AlmostNone");
        Grid.SetRow(contactsList, 0);
        contactsList.Bind(Visual.IsVisibleProperty, new ReflectionBinding { Path = "ContactsVisible" });
        // Enablement follows the same flag as visibility, so the hidden list is also disabled.
        contactsList.Bind(InputElement.IsEnabledProperty, new ReflectionBinding { Path = "ContactsVisible" });
        contactsList.SelectionChanged += MessageContactsList_SelectionChanged;
        contactsList.Bind(ItemsControl.ItemsSourceProperty, new ReflectionBinding { Path = "Contacts" });
        // The binding has no Path, so it uses each ListBoxItem's own DataContext, which is the
        // contact. The converter turns that contact into the item's accessibility name.
        contactsList.Styles.Add(new Style(x => x.OfType<ListBoxItem>())
        {
            Setters =
            {
                new Setter(AutomationProperties.NameProperty, new ReflectionBinding
                {
                    Converter = FindConverter("PersonAccessibilityNameConverter"),
                }),
            },
        });
        layout.Children.Add(contactsList);

        var keypad = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Bottom,
        };
        keypad.Classes.Add("Spacing5");
        keypad.Classes.Add("Vertical");
        Grid.SetRow(keypad, 1);
        // The keypad stacks top to bottom: the number display, the four DialKeys rows, then the
        // call-mode buttons.
        keypad.Children.Add(BuildNumberDisplay(nameScope));
        foreach (var keys in DialKeys)
            keypad.Children.Add(BuildDialRow(keys, nameScope));
        keypad.Children.Add(BuildCallModeButtons());
        layout.Children.Add(keypad);

        return layout;
    }

    /// <summary>
    /// The rows are, in order: a 70-pixel number display, four equal rows for the keys, and an Auto
    /// row for the call buttons. Every builder here gets a null NameScope, so names such as
    /// PhoneNumber are registered only once, by the full layout.
    /// </summary>
    private Grid BuildDialLayout()
    {
        var layout = new Grid
        {
            Margin = new Thickness(10),
            RowDefinitions = new RowDefinitions("70,*,*,*,*,Auto"),
            RowSpacing = 6,
        };
        layout.Bind(Visual.IsVisibleProperty, new ReflectionBinding { Path = "!FullLayoutVisible" });

        layout.Children.Add(BuildNumberDisplay(null));

        // The offset by one leaves row 0 for the number display.
        for (var i = 0; i < DialKeys.Length; i++)
        {
            var row = BuildDialRow(DialKeys[i], null);
            Grid.SetRow(row, i + 1);
            layout.Children.Add(row);
        }

        var buttons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 30,
            Margin = new Thickness(0, 10, 0, 10),
        };
        Grid.SetRow(buttons, 5);
        // This voice-call button passes "Voice" as its CommandParameter. The full layout's call
        // button passes no parameter.
        buttons.Children.Add(BuildCallButton("AnswerCall", "CallCommand", "Voice", AppResources.A11yMakeCall, "phone_regular"));
        buttons.Children.Add(BuildVideoCallButton());
        layout.Children.Add(buttons);

        return layout;
    }

    /// <summary>
    /// A non-null nameScope marks the full layout. In that case the display registers names and
    /// Android-style automation overrides. When it is null, the display centers itself
    /// horizontally.
    /// </summary>
    private Border BuildNumberDisplay(NameScope? nameScope)
    {
        var display = new Border
        {
            Width = 360,
            Height = 70,
            Background = new ImmutableSolidColorBrush(0xFFF5F5F5u),
            CornerRadius = new CornerRadius(7),
            ClipToBounds = true,
        };
        Grid.SetRow(display, 0);
        if (nameScope == null)
            display.HorizontalAlignment = HorizontalAlignment.Center;

        // The number button spans both columns. The backspace button lies over it in the 60-pixel
        // column, with a higher ZIndex.
        var grid = new Grid
        {
            RowDefinitions = new RowDefinitions("*"),
            ColumnDefinitions = new ColumnDefinitions("*,60"),
        };
        display.Child = grid;

        // The number is shown inside a focusable button, so the whole strip can be reached with
        // Tab and by assistive tools.
        var number = new AccessibleButton
        {
            Focusable = true,
            IsTabStop = true,
            ZIndex = 0,
        };
        Grid.SetColumn(number, 0);
        Grid.SetColumnSpan(number, 2);
        number.Classes.Add("DialDisplayButton");
        if (nameScope != null)
        {
            number.Name = "PhoneNumber";
            nameScope.Register("PhoneNumber", number);
            // These overrides make the display report itself as an editable text field rather than
            // a button.
            AutomationProperties.SetClassNameOverride(number, "android.widget.EditText");
            AutomationProperties.SetControlTypeOverride(number, AutomationControlType.Edit);
        }
        // The accessible name comes from DialNumber through the converter, with "Phone number" as
        // the parameter. Both layouts set this.
        number.Bind(AutomationProperties.NameProperty, new ReflectionBinding
        {
            Path = "DialNumber",
            Converter = FindConverter("DialNumberAccessibilityNameConverter"),
            ConverterParameter = "Phone number",
        });
        if (nameScope != null)
            AutomationProperties.SetHelpText(number, "edit phone number");

        // The 72-pixel padding on each side keeps centered digits clear of the 60-pixel backspace
        // column while they stay visually centered.
        var text = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            TextAlignment = TextAlignment.Center,
            Padding = new Thickness(72, 0, 72, 0),
            FontSize = 36,
            Foreground = LookupResource("Obsidian") as IBrush,
        };
        text.Bind(TextBlock.TextProperty, new ReflectionBinding { Path = "DialNumber" });
        // The font is set only if the resource resolves to a FontFamily; otherwise the inherited
        // font stays.
        if (LookupResource("FigtreeRegular") is FontFamily font)
            text.FontFamily = font;
        // The number's accessible name already comes from DialNumber. Hiding the TextBlock keeps
        // screen readers from reading the number twice.
        if (nameScope != null)
            AutomationProperties.SetAccessibilityView(text, AccessibilityView.Raw);
        number.Content = text;
        grid.Children.Add(number);

        var backspace = new AccessibleButton
        {
            Width = 56,
            Height = 56,
            ZIndex = 1,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Center,
        };
        Grid.SetColumn(backspace, 1);
        backspace.Classes.Add("Transparent");
        backspace.Classes.Add("ButtonStyle");
        backspace.Click += Backspace_Click;
        // Both layouts set this help text. Only the full layout adds the name and the role
        // overrides below.
        AutomationProperties.SetHelpText(backspace, AppResources.A11yBackspace);

        var icon = new PathIcon { Data = LookupResource("backspace_regular") as Geometry };
        icon.Classes.Add("Coloured");

        if (nameScope != null)
        {
            backspace.Name = "Backspace";
            nameScope.Register("Backspace", backspace);
            Grid.SetRow(backspace, 0);
            AutomationProperties.SetClassNameOverride(backspace, "android.widget.ImageView");
            AutomationProperties.SetControlTypeOverride(backspace, AutomationControlType.Button);
            // The automation name is set empty, so the help text above is what describes the
            // button.
            AutomationProperties.SetName(backspace, "");
            AutomationProperties.SetAccessibilityView(icon, AccessibilityView.Raw);
        }

        backspace.Content = icon;
        grid.Children.Add(backspace);

        return display;
    }

    private Grid BuildDialRow((string Digit, string Letters, string Name)[] keys, NameScope? nameScope)
    {
        // The width matches the 360-pixel display. The fixed 54-pixel height applies only in the
        // full layout; in the compact layout the rows stretch to fill their equal-share grid rows.
        var row = new Grid
        {
            Width = 360,
            ColumnDefinitions = new ColumnDefinitions("*,*,*"),
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        if (nameScope != null)
            row.Height = 54;

        for (var column = 0; column < keys.Length; column++)
        {
            var key = keys[column];

            // No Command is bound. Clicks go to DialDigit_Click, and the key's digit is carried in
            // CommandParameter.
            var cell = new AccessibleButton { CommandParameter = key.Digit };
            // Only the "0" key of the full layout gets a registered name.
            if (nameScope != null && key.Digit == "0")
            {
                cell.Name = "ZeroButton";
                nameScope.Register("ZeroButton", cell);
            }
            Grid.SetColumn(cell, column);
            cell.Classes.Add("MobileDialCell");
            cell.Click += DialDigit_Click;
            AutomationProperties.SetName(cell, key.Name);
            if (nameScope != null)
                AutomationProperties.SetHelpText(cell, "");

            // IsHitTestVisible is false, so clicks on the digit or letter text land on the button
            // underneath.
            var face = new StackPanel
            {
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                IsHitTestVisible = false,
            };
            if (nameScope != null)
                AutomationProperties.SetAccessibilityView(face, AccessibilityView.Raw);

            var digit = new TextBlock { Text = key.Digit };
            digit.Classes.Add("NumberText");
            digit.Classes.Add("Size28");
            face.Children.Add(digit);

            var letters = new TextBlock { Text = key.Letters };
            letters.Classes.Add("LetterText");
            letters.Classes.Add("Size12");
            face.Children.Add(letters);

            cell.Content = face;
            row.Children.Add(cell);
        }

        return row;
    }

    /// <summary>
    /// This builds the full layout's call buttons: transfer, forward and call, plus video. Each of
    /// the first three shows only when CallModeVisibility matches its mode.
    /// </summary>
    private StackPanel BuildCallModeButtons()
    {
        var buttons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Background = new ImmutableSolidColorBrush(0xFFFFFFFFu),
            Spacing = 30,
        };
        Grid.SetRow(buttons, 2);
        Grid.SetColumn(buttons, 1);

        var transfer = BuildCallButton("AnswerCall", "TransferCommand", null, AppResources.A11yBlindTransfer, "arrow_trending_regular");
        transfer.Bind(Visual.IsVisibleProperty, CallModeVisibility("Transfer"));
        buttons.Children.Add(transfer);

        var forward = BuildCallButton("Blue", "ForwardCommand", null, AppResources.A11yForwardCall, "call_forward_regular");
        forward.Bind(Visual.IsVisibleProperty, CallModeVisibility("Forwarding"));
        buttons.Children.Add(forward);

        var call = BuildCallButton("AnswerCall", "CallCommand", null, AppResources.A11yMakeCall, "phone_regular");
        call.Bind(Visual.IsVisibleProperty, CallModeVisibility("Call"));
        buttons.Children.Add(call);

        buttons.Children.Add(BuildVideoCallButton());

        return buttons;
    }

    /// <summary>
    /// The converter receives CallMode and IsInCall, with the button's mode name as the parameter.
    /// For example, the forward button passes "Forwarding".
    /// </summary>
    private MultiBinding CallModeVisibility(string mode) => new MultiBinding
    {
        Converter = LookupResource("CallModeVisibility") as IMultiValueConverter,
        ConverterParameter = mode,
        Bindings =
        {
            new ReflectionBinding { Path = "CallMode" },
            new ReflectionBinding { Path = "IsInCall" },
        },
    };

    /// <summary>
    /// The style string becomes a CSS-like class. The command is bound by path on the DataContext.
    /// A null commandParameter leaves CommandParameter unset. The icon geometry comes from
    /// resources and is drawn in white.
    /// </summary>
    private Button BuildCallButton(string style, string commandPath, object? commandParameter, string automationName, string iconKey)
    {
        var button = new Button
        {
            CornerRadius = new CornerRadius(30),
            Width = 60,
            Height = 60,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        button.Classes.Add(style);
        button.Classes.Add("ButtonStyle");
        button.Bind(Button.CommandProperty, new ReflectionBinding { Path = commandPath });
        if (commandParameter != null)
            button.CommandParameter = commandParameter;
        AutomationProperties.SetName(button, automationName);
        button.Content = new PathIcon
        {
            Data = LookupResource(iconKey) as Geometry,
            Foreground = new ImmutableSolidColorBrush(0xFFFFFFFFu),
        };
        return button;
    }

    private Button BuildVideoCallButton()
    {
        // This is the shared call button with "Video" as its parameter. Visibility comes from
        // VideoCallingEnabled through the ShowCallVideoButton converter, and the string "False" is
        // the fallback when that binding fails.
        var button = BuildCallButton("AnswerCall", "CallCommand", "Video", AppResources.A11yMakeVideoCall, "video_regular");
        button.VerticalAlignment = VerticalAlignment.Center;
        button.Bind(Visual.IsVisibleProperty, new ReflectionBinding
        {
            Path = "VideoCallingEnabled",
            Converter = FindConverter("ShowCallVideoButton"),
            FallbackValue = "False",
        });
        return button;
    }

    private IValueConverter? FindConverter(string key) => LookupResource(key) as IValueConverter;

    /// <summary>
    /// The lookup checks this control's resource tree first, then the application's resources. It
    /// returns null when neither has the key or when there is no current Application.
    /// </summary>
    private object? LookupResource(string key)
    {
        if (this.TryFindResource(key, out var value))
            return value;
        return Application.Current?.FindResource(key);
    }
}
