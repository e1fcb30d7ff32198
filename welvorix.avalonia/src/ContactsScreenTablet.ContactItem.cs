/*
 * Builds in code the visual tree for one row of a contact list: an avatar, the contact's name and
 * merged status text, an initially hidden panel of action buttons, and a context menu with call,
 * edit, delete, favourites and busy-lamp entries. BuildContactItem puts the row together, and the
 * helpers create each menu item, button and binding. Properties of the contact are bound against
 * the row's own data context. Commands and mode flags come from the DataContext of the nearest
 * ListBox ancestor in the logical tree. Converters and icon geometries are found by key, first in
 * this control's resources and then in the application's.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using welvorix.avalonia.Resources.Languages;


namespace welvorix.avalonia
{
    public partial class ContactsScreenTablet : UserControl
    {
        /// <summary>
        /// Returns the row's outer DockPanel, with the avatar docked left and a Border that fills
        /// the rest. The context menu sits on this panel, so it opens from anywhere on the row. Two
        /// parts are registered in the given name scope under the same names as their Name
        /// properties, so lookups by name find them.
        /// </summary>
        private Control BuildContactItem(object? item, INameScope nameScope)
        {
            var stackPanelItem = new DockPanel
            {
                Name = "StackPanelItem",
                Margin = new Thickness(4),
                Background = Brushes.Transparent,
                LastChildFill = true
            };
            stackPanelItem.Tapped += StackPanelItem_OnTapped;
            nameScope.Register("StackPanelItem", stackPanelItem);

            // The call entries come in pairs that share a header. The converter parameter decides
            // which one of a pair is visible: the direct command when ContactDetails gives
            // "ShowIfOne", or a submenu of details for "ShowIfTwoOrMore" (and the same for video).
            var contextMenu = new ContextMenu();
            contextMenu.Items.Add(CreateSingleCallMenuItem(AppResources.Call, "VoiceCallCommand", "ShowIfOne"));
            contextMenu.Items.Add(CreateDetailCallMenuItem(AppResources.Call, "VoiceCallDetailCommand", "ShowIfTwoOrMore"));
            contextMenu.Items.Add(CreateSingleCallMenuItem(AppResources.VideoCall, "VideoCallCommand", "ShowIfOneVideo"));
            contextMenu.Items.Add(CreateDetailCallMenuItem(AppResources.VideoCall, "VideoCallDetailCommand", "ShowIfTwoOrMoreVideo"));
            // Both edit entries run EditContactCommand. IsBuddyConverter with a null parameter,
            // and again with "Invert", decides which header the contact gets.
            contextMenu.Items.Add(CreateBuddyMenuItem(AppResources.EditContact, "EditContactCommand", null));
            contextMenu.Items.Add(CreateBuddyMenuItem(AppResources.EditBuddy, "EditContactCommand", "Invert"));
            contextMenu.Items.Add(CreateBuddyMenuItem(AppResources.DeleteContact, "DeleteContactCommand", null));

            var favoritesItem = new MenuItem { Header = AppResources.AddToFavorites };
            favoritesItem.Classes.Add("DMenuItemStyle");
            favoritesItem.Bind(MenuItem.CommandProperty, ListBoxBinding("AddFavoritesCommand"));
            // A ReflectionBinding with no path binds to the data context itself, so the command
            // receives the whole contact object.
            favoritesItem.Bind(MenuItem.CommandParameterProperty, new ReflectionBinding());
            contextMenu.Items.Add(favoritesItem);

            var busyLampItem = new MenuItem();
            // The header is computed from the whole item by a converter, so its text follows the
            // item's state instead of being a fixed resource string.
            busyLampItem.Bind(MenuItem.HeaderProperty, new ReflectionBinding { Converter = ValueConverter("BusyLampMenu") });
            busyLampItem.Bind(MenuItem.CommandProperty, ListBoxBinding("AddBLFCommand"));
            busyLampItem.Bind(MenuItem.CommandParameterProperty, new ReflectionBinding());
            busyLampItem.Bind(Visual.IsVisibleProperty, new ReflectionBinding { Converter = ValueConverter("IsBuddyConverter") });
            contextMenu.Items.Add(busyLampItem);

            stackPanelItem.ContextMenu = contextMenu;

            // The avatar must be added before the Border, because LastChildFill gives the
            // remaining width to the last child added.
            stackPanelItem.Children.Add(CreateAvatar());

            var contactItem = new Border
            {
                Name = "ContactItem",
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Background = Brushes.Transparent
            };
            contactItem.PointerEntered += DockPanel_PointerEntered;
            contactItem.PointerExited += DockPanel_PointerExited_1;
            nameScope.Register("ContactItem", contactItem);

            // LastChildFill is off, so the right-docked action panel keeps its natural width at
            // the right edge instead of stretching over the text.
            var contentPanel = new DockPanel
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                LastChildFill = false,
                Margin = new Thickness(0)
            };
            contactItem.Child = contentPanel;

            var textPanel = new StackPanel
            {
                Margin = new Thickness(10, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                MaxWidth = 200
            };
            DockPanel.SetDock(textPanel, Dock.Left);

            var nameText = new TextBlock { HorizontalAlignment = HorizontalAlignment.Stretch };
            nameText.Bind(TextBlock.TextProperty, new ReflectionBinding { Path = "FullName" });
            nameText.Classes.Add("DListItemTextStyle");
            nameText.Classes.Add("NoWrap");
            textPanel.Children.Add(nameText);

            var statusText = new TextBlock { FontSize = 11 };
            statusText.Classes.Add("NoWrap");
            // The multi-value converters receive values in the order the paths are listed here.
            // Text and colour use all four properties, while visibility depends only on BusyLamp
            // and PresenceEnabled.
            statusText.Bind(TextBlock.TextProperty, CreateStatusBinding("MergedStatusTextConverter", "BusyLampInfo", "PresenceInfoList", "BusyLamp", "PresenceEnabled"));
            statusText.Bind(TextBlock.ForegroundProperty, CreateStatusBinding("MergedStatusTextColorConverter", "BusyLampInfo", "PresenceInfoList", "BusyLamp", "PresenceEnabled"));
            statusText.Bind(Visual.IsVisibleProperty, CreateStatusBinding("MergedStatusVisibilityConverter", "BusyLamp", "PresenceEnabled"));
            textPanel.Children.Add(statusText);

            contentPanel.Children.Add(textPanel);

            // Set hidden here, and nothing in this method makes it visible. Each button also has
            // its own visibility binding, so a button shows only when both the panel and its own
            // condition allow it.
            var actionPanel = new StackPanel { IsVisible = false };
            actionPanel.Classes.Add("Horizontal");
            DockPanel.SetDock(actionPanel, Dock.Right);

            // The three call-related buttons pass the call mode details, the trigger and the
            // pointer-over flag. The video and message buttons pass the pointer-over flag and a
            // profile setting instead. The action parameter tells the shared converter which
            // button it is evaluating.
            actionPanel.Children.Add(CreateActionButton("VoiceCallCommand", AppResources.A11yVoiceCall, "phone_regular", "Voice",
                ListBoxBinding("CallModeDetails"), ListBoxBinding("CallModeTrigger"), ListBoxBinding("IsPointerOverButtonPanel")));
            actionPanel.Children.Add(CreateActionButton("TransferCallCommand", AppResources.A11yTransferCall, "arrow_trending_regular", "Transfer",
                ListBoxBinding("CallModeDetails"), ListBoxBinding("CallModeTrigger"), ListBoxBinding("IsPointerOverButtonPanel")));
            actionPanel.Children.Add(CreateActionButton("ForwardContactCommand", AppResources.A11yForwardCall, "call_forward_regular", "Forwarding",
                ListBoxBinding("CallModeDetails"), ListBoxBinding("CallModeTrigger"), ListBoxBinding("IsPointerOverButtonPanel")));
            actionPanel.Children.Add(CreateActionButton("VideoCallCommand", AppResources.A11yVideoCall, "video_regular", "Video",
                ListBoxBinding("IsPointerOverButtonPanel"), ListBoxBinding("ActiveProfile.EnableSipVideo")));
            actionPanel.Children.Add(CreateActionButton("MessageCommand", AppResources.A11yMessageContact, "chat_regular", "Message",
                ListBoxBinding("IsPointerOverButtonPanel"), ListBoxBinding("ActiveProfile.EnableSipSMS")));

            contentPanel.Children.Add(actionPanel);

            stackPanelItem.Children.Add(contactItem);

            return stackPanelItem;
        }

        /// <summary>
        /// Either the photo or the initials label is shown: the same converter on Image is used
        /// once plainly and once with "Invert". The busy lamp's status bindings match those of the
        /// status text.
        /// </summary>
        private AvatarView CreateAvatar()
        {
            var avatar = new AvatarView
            {
                AvatarFontSize = 20,
                AvatarImageRadius = new CornerRadius(20),
                AvatarImageSize = 40,
                AvatarLabelMargin = new Thickness(0),
                BusyLampMargin = new Thickness(-12, 0, 0, 0),
                AvatarPathIconMargin = new Thickness(0),
                AvatarPathIconSize = 25
            };
            avatar.Bind(AvatarView.AvatarNameProperty, new ReflectionBinding { Path = "FullName", Converter = ValueConverter("AvatarInitialsTextConverter") });
            avatar.Bind(AvatarView.AvatarImageProperty, new ReflectionBinding { Path = "Image", Converter = ValueConverter("AvatarImageSourceConverter"), Mode = BindingMode.OneWay });
            avatar.Bind(AvatarView.AvatarImageVisibilityProperty, new ReflectionBinding { Path = "Image", Converter = ValueConverter("AvatarToVisibilityConverter") });
            avatar.Bind(AvatarView.AvatarLabelVisibilityProperty, new ReflectionBinding { Path = "Image", Converter = ValueConverter("AvatarToVisibilityConverter"), ConverterParameter = "Invert" });
            // SetValue stores the resource as it is found at build time. Later changes to that
            // resource do not reach this avatar, unlike the bound properties.
            avatar.SetValue(AvatarView.AvatarPathIconDataProperty, StaticResource("person_regular"));
            avatar.SetValue(AvatarView.AvatarClipGeometryProperty, StaticResource("ClipGeometry"));
            DockPanel.SetDock(avatar, Dock.Left);
            avatar.Bind(AvatarView.BusyLampVisibleProperty, CreateStatusBinding("MergedStatusVisibilityConverter", "BusyLamp", "PresenceEnabled"));
            avatar.Bind(AvatarView.BusyLampColourProperty, CreateStatusBinding("MergedStatusColorConverter", "BusyLampInfo", "PresenceInfoList", "BusyLamp", "PresenceEnabled"));
            avatar.Bind(AvatarView.BusyLampShowIconProperty, CreateStatusBinding("MergedStatusPhoneIconConverter", "BusyLampInfo", "BusyLamp"));
            avatar.Bind(AvatarView.BusyLampPresenceIconProperty, CreateStatusBinding("MergedStatusIconConverter", "BusyLampInfo", "PresenceInfoList", "BusyLamp", "PresenceEnabled"));
            avatar.Bind(AvatarView.AvatarPathIconVisibilityProperty, CreateStatusBinding("AvatarContactIconConverter", "Image", "FullName"));
            return avatar;
        }

        /// <summary>
        /// A direct menu entry whose command gets the contact object. It is used when the
        /// visibility converter decides a single detail is enough.
        /// </summary>
        private MenuItem CreateSingleCallMenuItem(string header, string command, string visibilityParameter)
        {
            var menuItem = new MenuItem { Header = header, IsEnabled = true };
            menuItem.Bind(MenuItem.CommandProperty, ListBoxBinding(command));
            menuItem.Bind(MenuItem.CommandParameterProperty, new ReflectionBinding());
            menuItem.Classes.Add("DMenuItemStyle");
            menuItem.Bind(Visual.IsVisibleProperty, CreateDetailsVisibilityBinding(visibilityParameter));
            return menuItem;
        }

        /// <summary>
        /// A menu entry whose children are generated from ContactDetails. The style gives each
        /// child menu item a header converted from its detail and a command from the ListBox
        /// context. The command parameter is a combination, made by CallDetailContextMenuConverter,
        /// of that detail and the DataContext of the nearest logical DockPanel ancestor.
        /// </summary>
        private MenuItem CreateDetailCallMenuItem(string header, string detailCommand, string visibilityParameter)
        {
            var menuItem = new MenuItem { Header = header };
            menuItem.Bind(ItemsControl.ItemsSourceProperty, new ReflectionBinding { Path = "ContactDetails" });
            menuItem.Classes.Add("DMenuItemStyle");

            var detailStyle = new Style(x => x.OfType<MenuItem>());
            detailStyle.Setters.Add(new Setter(MenuItem.HeaderProperty,
                new ReflectionBinding { Path = ".", Converter = ValueConverter("ContactDetailConverter") }));
            detailStyle.Setters.Add(new Setter(MenuItem.CommandProperty, ListBoxBinding(detailCommand)));
            detailStyle.Setters.Add(new Setter(MenuItem.CommandParameterProperty,
                CreateMultiBinding("CallDetailContextMenuConverter", null,
                    new ReflectionBinding { Path = "." },
                    AncestorBinding(typeof(DockPanel), "DataContext"))));
            menuItem.Styles.Add(detailStyle);

            menuItem.Bind(Visual.IsVisibleProperty, CreateDetailsVisibilityBinding(visibilityParameter));
            return menuItem;
        }

        /// <summary>
        /// The parameter is passed on to IsBuddyConverter. With null it gives the plain test, and
        /// with "Invert" the opposite, so a pair of these items shows exactly as the converter
        /// decides.
        /// </summary>
        private MenuItem CreateBuddyMenuItem(string header, string command, string? visibilityParameter)
        {
            var menuItem = new MenuItem { Header = header, IsEnabled = true };
            menuItem.Classes.Add("DMenuItemStyle");
            menuItem.Bind(Visual.IsVisibleProperty, new ReflectionBinding
            {
                Converter = ValueConverter("IsBuddyConverter"),
                ConverterParameter = visibilityParameter
            });
            menuItem.Bind(MenuItem.CommandProperty, ListBoxBinding(command));
            menuItem.Bind(MenuItem.CommandParameterProperty, new ReflectionBinding());
            return menuItem;
        }

        /// <summary>
        /// The visibility converter always receives the item itself first, then the condition
        /// bindings in the order given. For the video button that is [item,
        /// IsPointerOverButtonPanel, ActiveProfile.EnableSipVideo] with the parameter "Video".
        /// </summary>
        private Button CreateActionButton(string command, string automationName, string iconKey, string actionParameter, params BindingBase[] conditions)
        {
            var button = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            button.Classes.Add("Transparent");
            button.Classes.Add("ButtonStyle");
            button.Classes.Add("Size30");
            button.Bind(Button.CommandProperty, ListBoxBinding(command));
            button.Bind(Button.CommandParameterProperty, new ReflectionBinding());
            AutomationProperties.SetName(button, automationName);

            var bindings = new List<BindingBase> { new ReflectionBinding { Path = "." } };
            bindings.AddRange(conditions);
            button.Bind(Visual.IsVisibleProperty, CreateMultiBinding("ContactActionButton", actionParameter, bindings.ToArray()));

            // If the key is not found, Data is null and the button has no icon. A resource of
            // another type makes the cast throw.
            var icon = new PathIcon { Data = (Geometry?)StaticResource(iconKey) };
            icon.Classes.Add("Size16");
            button.Content = icon;
            return button;
        }

        /// <summary>
        /// The visibility depends only on ContactDetails. The parameter, such as "ShowIfOne" or
        /// "ShowIfTwoOrMoreVideo", selects the rule the converter applies.
        /// </summary>
        private MultiBinding CreateDetailsVisibilityBinding(string parameter)
        {
            var binding = CreateMultiBinding("ContactsDetailsVisibilityConverter", parameter,
                new ReflectionBinding { Path = "ContactDetails", Mode = BindingMode.OneWay });
            // The MultiBinding is also made OneWay, so visibility is never pushed back into the
            // contact.
            binding.Mode = BindingMode.OneWay;
            return binding;
        }

        /// <summary>
        /// Turns each path into a binding on the row's data context and keeps the order of the
        /// paths. For example, ("X", "BusyLamp", "PresenceEnabled") gives the converter two values
        /// in that order, with no parameter.
        /// </summary>
        private MultiBinding CreateStatusBinding(string converterKey, params string[] paths)
        {
            var bindings = new BindingBase[paths.Length];
            for (int i = 0; i < paths.Length; i++)
            {
                bindings[i] = new ReflectionBinding { Path = paths[i] };
            }
            return CreateMultiBinding(converterKey, null, bindings);
        }

        /// <summary>
        /// Child bindings are added in the order given, which is the order of the values the
        /// converter receives.
        /// </summary>
        private MultiBinding CreateMultiBinding(string converterKey, object? parameter, params BindingBase[] bindings)
        {
            var multiBinding = new MultiBinding
            {
                Converter = MultiValueConverter(converterKey),
                ConverterParameter = parameter
            };
            foreach (var binding in bindings)
            {
                multiBinding.Bindings.Add(binding);
            }
            return multiBinding;
        }

        private static ReflectionBinding ListBoxBinding(string path)
        {
            // For example, "VoiceCallCommand" becomes the path "DataContext.VoiceCallCommand" on
            // the nearest ListBox. Item-level templates can then reach view-model commands that
            // live on the list's context.
            return AncestorBinding(typeof(ListBox), "DataContext." + path);
        }

        /// <summary>
        /// The search walks the logical tree instead of the visual tree and uses the first ancestor
        /// of the given type.
        /// </summary>
        private static ReflectionBinding AncestorBinding(Type ancestorType, string path)
        {
            return new ReflectionBinding
            {
                Path = path,
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = ancestorType,
                    Tree = TreeType.Logical
                }
            };
        }

        private object? StaticResource(string key)
        {
            // This control's resources are searched first, then the application's. The result is
            // null if neither has the key.
            return this.FindResource(key) ?? Application.Current?.FindResource(key);
        }

        private IValueConverter? ValueConverter(string key)
        {
            // A hard cast: a resource of another type throws, and a missing key gives null, which
            // leaves the binding without a converter.
            return (IValueConverter?)StaticResource(key);
        }

        private IMultiValueConverter? MultiValueConverter(string key)
        {
            return (IMultiValueConverter?)StaticResource(key);
        }
    }
}
