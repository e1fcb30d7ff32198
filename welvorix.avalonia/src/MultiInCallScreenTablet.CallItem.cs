/*
 * Builds one call row in code: an avatar, the caller name, keypad, hang-up and split buttons, then
 * a keypad digits row and a keypad. Bindings given only a property name read from the row's own
 * data context, the call item. Commands and keypad state come from the data context of the nearest
 * enclosing Border through Ancestor, and button visibility also reads the enclosing ItemsControl's
 * data context. Converters, icons, brushes and fonts are looked up from this control's resources
 * once, while the row is built.
 */
using Microsoft.Extensions.Logging;
using System;

using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Avalonia.Markup.Xaml;

using Material.Icons;
using Material.Icons.Avalonia;

using welvorix.avalonia.Resources.Languages;
using System.Diagnostics.CodeAnalysis;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public partial class MultiInCallScreenTablet : UserControl
    {

        /// <summary>
        /// A binding through a "$parent[Border]" or "$parent[ItemsControl]" path; built in code, the
        /// path's type names are resolved here.
        /// </summary>
        private static ReflectionBinding Ancestor(string path) =>
            new(path) { TypeResolver = (_, name) => name == "Border" ? typeof(Border) : typeof(ItemsControl) };

        // Builds one call row: avatar, caller name, call buttons and the keypad panel.
        private Control BuildCallItem()
        {
            // The order of the Children.Add calls on this stack is the top-to-bottom order of the
            // row: header grid, then the digits row, then the keypad; the 10 px top margin spaces
            // consecutive rows apart.
            var root = new StackPanel { Margin = new Thickness(0, 10, 0, 0) };
            root.Classes.Add("Spacing10");
            root.Classes.Add("Vertical");

            // Header: avatar and caller details
            var headerGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("60,*") };
            // Column 0 is a fixed 60 px slot for the 40 px avatar, and column 1 takes all
            // remaining width for the name and buttons.
            root.Children.Add(headerGrid);

            var avatar = new AvatarView
            {
                AvatarImageRadius = new CornerRadius(20),
                AvatarImageSize = 40,
                AvatarLabelMargin = new Thickness(0),
                AvatarPathIconMargin = new Thickness(0),
                AvatarPathIconSize = 25,
                VerticalAlignment = VerticalAlignment.Top
            };
            headerGrid.Children.Add(avatar);
            // None of these bindings sets a source, so they read calledPartyString and contactId
            // from the row's data context; the font size converter also receives the parameter
            // "Huge".
            avatar.Bind(AvatarView.AvatarFontSizeProperty, new ReflectionBinding("calledPartyString")
            {
                Converter = (IValueConverter?)this.FindResource("AvatarFontSizeConverter"),
                ConverterParameter = "Huge"
            });
            avatar.Bind(AvatarView.AvatarNameProperty, new ReflectionBinding("calledPartyString")
            {
                Converter = (IValueConverter?)this.FindResource("AvatarInitialsTextConverter")
            });
            avatar.Bind(AvatarView.AvatarImageProperty, new ReflectionBinding("contactId")
            {
                Converter = (IValueConverter?)this.FindResource("ContactIdToImageConverter"),
                Mode = BindingMode.OneWay
            });
            // Image and initials use the same converter on contactId and differ only in the
            // parameter, so contactId alone decides which of the two shows; the fallback person
            // icon below combines contactId with calledPartyString.
            avatar.Bind(AvatarView.AvatarImageVisibilityProperty, new ReflectionBinding("contactId")
            {
                Converter = (IValueConverter?)this.FindResource("ContactIdVisibilityConverter"),
                ConverterParameter = "CalledPartyImage"
            });
            avatar.Bind(AvatarView.AvatarLabelVisibilityProperty, new ReflectionBinding("contactId")
            {
                Converter = (IValueConverter?)this.FindResource("ContactIdVisibilityConverter"),
                ConverterParameter = "CalledPartyInitials"
            });
            Grid.SetColumn(avatar, 0);
            // Clip geometry and icon path are set once from resources found now rather than bound,
            // so a resource replaced later does not reach a row that already exists.
            avatar.SetValue(AvatarView.AvatarClipGeometryProperty, this.FindResource("AvatarClipGeometry"));
            avatar.SetValue(AvatarView.AvatarPathIconDataProperty, this.FindResource("person_regular"));
            avatar.Bind(AvatarView.AvatarPathIconVisibilityProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter?)this.FindResource("ContactIdIconVisibilityConverter"),
                Bindings =
                {
                    new ReflectionBinding("contactId"),
                    new ReflectionBinding("calledPartyString")
                }
            });

            // The details panel fills header column 1 and stacks the name above the button dock
            // with 5 px spacing.
            var detailsPanel = new StackPanel();
            headerGrid.Children.Add(detailsPanel);
            Grid.SetColumn(detailsPanel, 1);
            detailsPanel.Classes.Add("Vertical");
            detailsPanel.Classes.Add("Spacing5");

            // MaxWidth 180 together with the NoWrap class keeps a long caller name to one line
            // inside the header.
            var nameText = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Top,
                MaxWidth = 180,
                FontSize = 16
            };
            detailsPanel.Children.Add(nameText);
            DockPanel.SetDock(nameText, Dock.Left);
            nameText.Bind(TextBlock.TextProperty, new ReflectionBinding("calledPartyString"));
            nameText.Classes.Add("DLabelTextStyle");
            nameText.Classes.Add("NoWrap");

            // The keypad button docks left; hang-up and split both dock right, and because
            // DockPanel places docked children in the order added, hang-up takes the far right
            // edge and split sits to its left.
            var buttonDock = new DockPanel();
            detailsPanel.Children.Add(buttonDock);
            Grid.SetColumn(buttonDock, 1);

            // Open keypad
            var openKeypadButton = new Button
            {
                Height = 33,
                Width = 30,
                CornerRadius = new CornerRadius(5)
            };
            buttonDock.Children.Add(openKeypadButton);
            openKeypadButton.Classes.Add("WhiteBlack");
            openKeypadButton.Classes.Add("ButtonStyle");
            DockPanel.SetDock(openKeypadButton, Dock.Left);
            // The command is found on the nearest Border ancestor's data context, not on the call
            // item, and the same HideShowDTMFCommand is bound to the close button in the digits
            // row.
            openKeypadButton.Bind(Button.CommandProperty, Ancestor("$parent[Border].DataContext.HideShowDTMFCommand"));
            AutomationProperties.SetName(openKeypadButton, AppResources.A11yOpenKeypad);
            var keypadIcon = new PathIcon { Height = 15, Width = 15 };
            keypadIcon.SetValue(PathIcon.DataProperty, this.FindResource("number_symbol_regular"));
            openKeypadButton.Content = keypadIcon;

            // Hang up
            var endCallButton = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(10, 0, 0, 0)
            };
            buttonDock.Children.Add(endCallButton);
            endCallButton.Classes.Add("EndCall");
            endCallButton.Classes.Add("ButtonStyle");
            endCallButton.Classes.Add("Size35");
            DockPanel.SetDock(endCallButton, Dock.Right);
            endCallButton.Bind(Button.CommandProperty, Ancestor("$parent[Border].DataContext.EndCallSingleCommand"));
            // An empty ReflectionBinding binds to the data context itself, so the command
            // parameter is this row's call item.
            endCallButton.Bind(Button.CommandParameterProperty, new ReflectionBinding());
            AutomationProperties.SetName(endCallButton, AppResources.A11yHangUp);
            // Hang-up and split use the same converter on the same two inputs, the row's
            // triggerEvent and the ItemsControl's data context, and no parameter, so the two
            // buttons show and hide together.
            endCallButton.Bind(Visual.IsVisibleProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter?)this.FindResource("SplitCallVisibilityConverter"),
                Bindings =
                {
                    new ReflectionBinding("triggerEvent"),
                    Ancestor("$parent[ItemsControl].DataContext")
                }
            });
            // The icon's white foreground is fixed here, so it does not follow any theme brush.
            var endCallIcon = new PathIcon { Foreground = new ImmutableSolidColorBrush(Colors.White) };
            endCallIcon.SetValue(PathIcon.DataProperty, this.FindResource("call_end_regular"));
            endCallIcon.Classes.Add("IconSize17");
            endCallButton.Content = endCallIcon;

            // Split calls
            var splitCallButton = new Button { HorizontalAlignment = HorizontalAlignment.Right };
            buttonDock.Children.Add(splitCallButton);
            DockPanel.SetDock(splitCallButton, Dock.Right);
            splitCallButton.Classes.Add("Gray");
            splitCallButton.Classes.Add("ButtonStyle");
            splitCallButton.Classes.Add("Size35");
            splitCallButton.Bind(Button.CommandProperty, Ancestor("$parent[Border].DataContext.SplitCallCommand"));
            // As with hang-up, the split command receives this row's call item as its parameter.
            splitCallButton.Bind(Button.CommandParameterProperty, new ReflectionBinding());
            AutomationProperties.SetName(splitCallButton, AppResources.A11ySplitCalls);
            splitCallButton.Bind(Visual.IsVisibleProperty, new MultiBinding
            {
                Converter = (IMultiValueConverter?)this.FindResource("SplitCallVisibilityConverter"),
                Bindings =
                {
                    new ReflectionBinding("triggerEvent"),
                    Ancestor("$parent[ItemsControl].DataContext")
                }
            });
            var splitIcon = new MaterialIcon
            {
                Kind = MaterialIconKind.CallSplit,
                Height = 17,
                Width = 17
            };
            splitIcon.Classes.Add("CallIcon");
            // The icon colour is taken once from the Obsidian resource when the row is built.
            splitIcon.SetValue(MaterialIcon.ForegroundProperty, this.FindResource("Obsidian"));
            splitCallButton.Content = splitIcon;

            // Keypad digits row
            var dtmfGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,40") };
            root.Children.Add(dtmfGrid);
            // Visibility follows DTMFState on the Border's data context; the keypad at the end
            // binds the same value, so the digits row and the keypad appear and disappear
            // together, and rows under the same Border share that state.
            dtmfGrid.Bind(Visual.IsVisibleProperty, Ancestor("$parent[Border].DataContext.DTMFState"));

            var digitsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            dtmfGrid.Children.Add(digitsPanel);

            var hashLabel = new Label
            {
                Content = "#",
                VerticalAlignment = VerticalAlignment.Center
            };
            digitsPanel.Children.Add(hashLabel);

            // The digit field has a fixed 170 x 35 size and its own background, so its width does
            // not follow the digits shown.
            var digitsBorder = new Border
            {
                Width = 170,
                Height = 35,
                Background = new ImmutableSolidColorBrush(Color.FromUInt32(0xFFF5F5F5)),
                CornerRadius = new CornerRadius(5)
            };
            digitsPanel.Children.Add(digitsBorder);
            // The accessible name is set on the Border that wraps the digits, not on the text
            // inside it.
            AutomationProperties.SetName(digitsBorder, AppResources.A11yDtmfDigitField);

            var digitsText = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                TextAlignment = TextAlignment.Center,
                FontSize = 18
            };
            digitsBorder.Child = digitsText;
            // DTMFString also comes from the shared view model, so every row shows the same
            // dialled tones; the nearest Border is the digit field itself, so the second one up.
            digitsText.Bind(TextBlock.TextProperty, Ancestor("$parent[Border;1].DataContext.DTMFString"));
            // Font and text colour are resolved once from resources, like the other icons and
            // brushes in this row.
            digitsText.SetValue(TextBlock.FontFamilyProperty, this.FindResource("FigtreeRegular"));
            digitsText.SetValue(TextBlock.ForegroundProperty, this.FindResource("Obsidian"));

            var closePanel = new StackPanel();
            dtmfGrid.Children.Add(closePanel);
            closePanel.Classes.Add("Spacing10");
            closePanel.Classes.Add("Horizontal");
            // The close panel sits in the 40 px column and aligns right within it.
            Grid.SetColumn(closePanel, 1);
            closePanel.HorizontalAlignment = HorizontalAlignment.Right;

            // Close keypad
            var closeKeypadButton = new Button { HorizontalAlignment = HorizontalAlignment.Right };
            closePanel.Children.Add(closeKeypadButton);
            closeKeypadButton.Classes.Add("WhiteBlack");
            closeKeypadButton.Classes.Add("ButtonStyle");
            closeKeypadButton.Classes.Add("Size35");
            // Bound to the same command as the open button in the header, against the same Border
            // data context.
            closeKeypadButton.Bind(Button.CommandProperty, Ancestor("$parent[Border].DataContext.HideShowDTMFCommand"));
            AutomationProperties.SetName(closeKeypadButton, AppResources.A11yCloseKeypad);
            var dismissIcon = new PathIcon();
            dismissIcon.SetValue(PathIcon.DataProperty, this.FindResource("dismiss_regular"));
            dismissIcon.Classes.Add("IconSize17");
            closeKeypadButton.Content = dismissIcon;

            // Keypad
            var keypad = new DTMFGridTablet();
            root.Children.Add(keypad);
            // The keypad's data context is set to the Border ancestor's context instead of
            // inheriting the call item, so bindings inside the keypad resolve against that shared
            // context while the rest of this row keeps the call item.
            keypad.Bind(StyledElement.DataContextProperty, Ancestor("$parent[Border].DataContext"));
            keypad.Bind(Visual.IsVisibleProperty, Ancestor("$parent[Border].DataContext.DTMFState"));

            // The caller receives the stack with all bindings attached; each binding resolves once
            // the row has a data context and sits under a Border and an ItemsControl.
            return root;
        }
    }
}
