/*
 * Builds the shared resources that the tablet contacts screen's markup refers to by key: value
 * converters, a round avatar clip, a wrapping panel for group pills and a styled pill button. Each
 * factory takes the markup's service provider. Only the pill-button factory uses it, passing it to
 * FindResource to look up its two selection converters by key through the root object's resources.
 * Those converter keys must therefore be reachable from that root when the button is built, or the
 * colour bindings get no converter.
 */
namespace welvorix.avalonia
{
    public partial class ContactsScreenTablet : Avalonia.Controls.UserControl
    {
        private partial class ContactsScreenResources
        {
            /// <summary>
            /// Resolves a resource by key starting from the markup's root object, and returns null
            /// rather than throwing when anything along the way is missing.
            /// </summary>
            private static object FindResource(System.IServiceProvider services, string key)
            {
                // The null-conditional call and the "as" cast both give null here when services is
                // null or has no root object provider, and the next check then fails.
                Avalonia.Markup.Xaml.IRootObjectProvider rootProvider = services?.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider)) as Avalonia.Markup.Xaml.IRootObjectProvider;
                object value = null;
                // A lookup only happens when the root object is a resource host. The value is
                // returned only when TryFindResource reports success, so a failed lookup gives
                // null.
                if (rootProvider?.RootObject is Avalonia.Controls.IResourceHost host && Avalonia.Controls.ResourceNodeExtensions.TryFindResource(host, key, out value))
                {
                    return value;
                }
                return null;
            }
            /// <summary>
            /// Like most factories here, this ignores services and returns a new instance on each
            /// call, so each user of the resource gets its own object.
            /// </summary>
            public static object CreateGroupsConverter(System.IServiceProvider services)
            {
                return new GroupsConverter();
            }
            public static object CreateContactsDetailsVisibilityConverter(System.IServiceProvider services)
            {
                return new ContactsDetailsVisibilityConverter();
            }
            public static object CreateAvatarToVisibilityConverter(System.IServiceProvider services)
            {
                return new AvatarToVisibilityConverter();
            }
            public static object CreateAvatarInitialsTextConverter(System.IServiceProvider services)
            {
                return new AvatarInitialsTextConverter();
            }
            public static object CreateAvatarImageSourceConverter(System.IServiceProvider services)
            {
                return new AvatarImageSourceConverter();
            }
            public static object CreateGroupOptionVisibilityConverter(System.IServiceProvider services)
            {
                return new GroupOptionVisibilityConverter();
            }
            public static object CreateContactDetailConverter(System.IServiceProvider services)
            {
                return new ContactDetailConverter();
            }
            public static object CreateCallDetailContextMenuConverter(System.IServiceProvider services)
            {
                return new CallDetailContextMenuConverter();
            }
            public static object CreateCallIconVisibility(System.IServiceProvider services)
            {
                return new CallIconVisibility();
            }
            public static object CreateAvatarContactIconConverter(System.IServiceProvider services)
            {
                return new AvatarContactIconConverter();
            }
            public static object CreatePersonAccessibilityNameConverter(System.IServiceProvider services)
            {
                return new PersonAccessibilityNameConverter();
            }
            public static object CreateBusyLampStateToColor(System.IServiceProvider services)
            {
                return new BusyLampStateToColor();
            }
            public static object CreateBusyLampMenu(System.IServiceProvider services)
            {
                return new BusyLampMenu();
            }
            public static object CreateIsBuddyConverter(System.IServiceProvider services)
            {
                return new IsBuddyConverter();
            }
            public static object CreateContactActionButton(System.IServiceProvider services)
            {
                return new ContactActionButton();
            }
            public static object CreateMergedStatusColorConverter(System.IServiceProvider services)
            {
                return new MergedStatusColorConverter();
            }
            public static object CreateMergedStatusVisibilityConverter(System.IServiceProvider services)
            {
                return new MergedStatusVisibilityConverter();
            }
            public static object CreateMergedStatusPhoneIconConverter(System.IServiceProvider services)
            {
                return new MergedStatusPhoneIconConverter();
            }
            public static object CreateMergedStatusIconConverter(System.IServiceProvider services)
            {
                return new MergedStatusIconConverter();
            }
            public static object CreateMergedStatusTextConverter(System.IServiceProvider services)
            {
                return new MergedStatusTextConverter();
            }
            public static object CreateMergedStatusTextColorConverter(System.IServiceProvider services)
            {
                return new MergedStatusTextColorConverter();
            }
            public static object CreatePresenceMenu(System.IServiceProvider services)
            {
                return new PresenceMenu();
            }
            public static object CreateAvatarClip(System.IServiceProvider services)
            {
                // "0,0,40,40" parses to a 40 by 40 rectangle, so the ellipse is a circle of
                // diameter 40 centred at (20,20). This clips a 40-pixel avatar to a round shape.
                return new Avalonia.Media.EllipseGeometry { Rect = Avalonia.Rect.Parse("0,0,40,40") };
            }
            public static object CreatePillIsSelectedBackgroundConverter(System.IServiceProvider services)
            {
                return new PillIsSelectedBackgroundConverter();
            }
            public static object CreatePillIsSelectedForegroundConverter(System.IServiceProvider services)
            {
                return new PillIsSelectedForegroundConverter();
            }
            public static object CreateGroupPillsPanel(System.IServiceProvider services)
            {
                // Horizontal wrapping lets group pills flow left to right and start a new row when
                // the width runs out.
                return new Avalonia.Controls.WrapPanel { Orientation = Avalonia.Layout.Orientation.Horizontal };
            }
            public static object CreateGroupPillButton(System.IServiceProvider services)
            {
                // Builds one group pill in code. Its data context is expected to be a group item
                // with Name and IsSelected.
                Avalonia.Controls.Button button = new Avalonia.Controls.Button();
                // A reflection binding resolves "Name" by name at runtime against whatever data
                // context the button has.
                button.Bind(Avalonia.Controls.ContentControl.ContentProperty, new Avalonia.Data.ReflectionBinding("Name"));
                button.Classes.Add("Transparent");
                button.Classes.Add("ButtonStyle");
                button.Classes.Add("PillButton");
                // The command comes from the nearest ItemsControl ancestor's DataContext rather
                // than from the pill's own item. Every pill therefore calls the same
                // GroupChangedCommand on the owning view model.
                button.Bind(Avalonia.Controls.Button.CommandProperty, new Avalonia.Data.ReflectionBinding("DataContext.GroupChangedCommand")
                {
                    RelativeSource = new Avalonia.Data.RelativeSource(Avalonia.Data.RelativeSourceMode.FindAncestor)
                    {
                        AncestorType = typeof(Avalonia.Controls.ItemsControl)
                    }
                });
                // A binding with no path passes the pill's whole data item as the command
                // parameter, telling the command which group was tapped.
                button.Bind(Avalonia.Controls.Button.CommandParameterProperty, new Avalonia.Data.ReflectionBinding());
                // Both colour bindings follow IsSelected. If FindResource returns null, the cast
                // gives a null converter and the raw boolean is bound unconverted.
                button.Bind(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty, new Avalonia.Data.ReflectionBinding("IsSelected")
                {
                    Converter = (Avalonia.Data.Converters.IValueConverter)FindResource(services, "PillIsSelectedBackgroundConverter")
                });
                button.Bind(Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty, new Avalonia.Data.ReflectionBinding("IsSelected")
                {
                    Converter = (Avalonia.Data.Converters.IValueConverter)FindResource(services, "PillIsSelectedForegroundConverter")
                });
                // 12 on the left and right and 6 on top and bottom, with the 14 corner radius
                // below, give the rounded pill shape.
                button.Padding = new Avalonia.Thickness(12d, 6d, 12d, 6d);
                button.CornerRadius = new Avalonia.CornerRadius(14d, 14d, 14d, 14d);
                button.FontSize = 13d;
                // Space only on the right and bottom keeps 5 pixels between neighbouring pills and
                // between wrapped rows, without indenting the first pill.
                button.Margin = new Avalonia.Thickness(0d, 0d, 5d, 5d);
                return button;
            }
        }
    }
}
