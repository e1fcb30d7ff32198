/*
 * Declares a templated avatar control with no drawing or logic of its own. Every setting is a
 * styled property for the control's template and styles to read: a name label, an image with clip
 * geometry and corner radius, a vector path icon, a busy lamp and a presence marker. Each CLR
 * property only forwards to GetValue and SetValue, so local values, bindings and styles all go
 * through Avalonia's property system and raise its change notifications.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace welvorix.avalonia
{
    public class AvatarView : TemplatedControl
    {
        /// <summary>
        /// The default of 22 is what an avatar reports when neither a style nor a caller sets the
        /// size; the defaults passed to the other registrations below work the same way.
        /// </summary>
        public static readonly StyledProperty<double> AvatarFontSizeProperty =
            AvaloniaProperty.Register<AvatarView, double>(nameof(AvatarFontSize), 22);

        /// <summary>
        /// No default is given, so the label margin is a zero Thickness until set.
        /// </summary>
        public static readonly StyledProperty<Thickness> AvatarLabelMarginProperty =
            AvaloniaProperty.Register<AvatarView, Thickness>(nameof(AvatarLabelMargin));

        /// <summary>
        /// Registered without a default, so the family is null unless a style or caller supplies
        /// one.
        /// </summary>
        public static readonly StyledProperty<FontFamily> AvatarFontFamilyProperty =
            AvaloniaProperty.Register<AvatarView, FontFamily>(nameof(AvatarFontFamily));

        /// <summary>
        /// Defaults to the literal "Name", so an avatar with nothing bound to it still reads back
        /// that placeholder rather than an empty string.
        /// </summary>
        public static readonly StyledProperty<string> AvatarNameProperty =
            AvaloniaProperty.Register<AvatarView, string>(nameof(AvatarName), "Name");

        /// <summary>
        /// Null by default; nothing in this class sets AvatarImageVisibility when an image arrives,
        /// so the two must be set together.
        /// </summary>
        public static readonly StyledProperty<IImage?> AvatarImageProperty =
            AvaloniaProperty.Register<AvatarView, IImage?>(nameof(AvatarImage));

        /// <summary>
        /// Null by default, meaning no clip geometry has been given.
        /// </summary>
        public static readonly StyledProperty<Geometry?> AvatarClipGeometryProperty =
            AvaloniaProperty.Register<AvatarView, Geometry?>(nameof(AvatarClipGeometry));

        /// <summary>
        /// Default of 40; no validation or coercion is registered, so any double, even a negative
        /// one, is stored as given.
        /// </summary>
        public static readonly StyledProperty<double> AvatarImageSizeProperty =
            AvaloniaProperty.Register<AvatarView, double>(nameof(AvatarImageSize), 40);

        /// <summary>
        /// A zero CornerRadius until set.
        /// </summary>
        public static readonly StyledProperty<CornerRadius> AvatarImageRadiusProperty =
            AvaloniaProperty.Register<AvatarView, CornerRadius>(nameof(AvatarImageRadius));

        /// <summary>
        /// Off by default, together with the label flag below, while the path icon flag defaults to
        /// on, so a fresh avatar reports only the path icon as visible.
        /// </summary>
        public static readonly StyledProperty<bool> AvatarImageVisibilityProperty =
            AvaloniaProperty.Register<AvatarView, bool>(nameof(AvatarImageVisibility), false);

        public static readonly StyledProperty<bool> AvatarLabelVisibilityProperty =
            AvaloniaProperty.Register<AvatarView, bool>(nameof(AvatarLabelVisibility), false);

        /// <summary>
        /// Default of 25, independent of AvatarImageSize.
        /// </summary>
        public static readonly StyledProperty<double> AvatarPathIconSizeProperty =
            AvaloniaProperty.Register<AvatarView, double>(nameof(AvatarPathIconSize), 25);

        public static readonly StyledProperty<bool> AvatarPathIconVisibilityProperty =
            AvaloniaProperty.Register<AvatarView, bool>(nameof(AvatarPathIconVisibility), true);

        /// <summary>
        /// A zero Thickness until set.
        /// </summary>
        public static readonly StyledProperty<Thickness> AvatarPathIconMarginProperty =
            AvaloniaProperty.Register<AvatarView, Thickness>(nameof(AvatarPathIconMargin));

        /// <summary>
        /// Null by default, so the path icon has no geometry even though its visibility flag starts
        /// true.
        /// </summary>
        public static readonly StyledProperty<Geometry?> AvatarPathIconDataProperty =
            AvaloniaProperty.Register<AvatarView, Geometry?>(nameof(AvatarPathIconData));

        /// <summary>
        /// The busy lamp starts hidden, with a null brush and a zero margin.
        /// </summary>
        public static readonly StyledProperty<bool> BusyLampVisibleProperty =
            AvaloniaProperty.Register<AvatarView, bool>(nameof(BusyLampVisible), false);

        public static readonly StyledProperty<IBrush?> BusyLampColourProperty =
            AvaloniaProperty.Register<AvatarView, IBrush?>(nameof(BusyLampColour));

        public static readonly StyledProperty<Thickness> BusyLampMarginProperty =
            AvaloniaProperty.Register<AvatarView, Thickness>(nameof(BusyLampMargin));

        /// <summary>
        /// Stored as an int with a default of 16, unlike the double sizes above, so bindings must
        /// supply whole numbers.
        /// </summary>
        public static readonly StyledProperty<int> BusyLampSizeProperty =
            AvaloniaProperty.Register<AvatarView, int>(nameof(BusyLampSize), 16);

        /// <summary>
        /// Off by default, separate from BusyLampVisible, so the icon flag and its geometry can be
        /// set while the lamp is hidden.
        /// </summary>
        public static readonly StyledProperty<bool> BusyLampShowIconProperty =
            AvaloniaProperty.Register<AvatarView, bool>(nameof(BusyLampShowIcon), false);

        public static readonly StyledProperty<Geometry?> BusyLampPresenceIconProperty =
            AvaloniaProperty.Register<AvatarView, Geometry?>(nameof(BusyLampPresenceIcon));

        /// <summary>
        /// The presence marker starts hidden, with a null brush and a zero margin.
        /// </summary>
        public static readonly StyledProperty<bool> PresenceVisibleProperty =
            AvaloniaProperty.Register<AvatarView, bool>(nameof(PresenceVisible), false);

        public static readonly StyledProperty<IBrush?> PresenceColourProperty =
            AvaloniaProperty.Register<AvatarView, IBrush?>(nameof(PresenceColour));

        public static readonly StyledProperty<Thickness> PresenceMarginProperty =
            AvaloniaProperty.Register<AvatarView, Thickness>(nameof(PresenceMargin));

        /// <summary>
        /// These accessors add no checks, so whatever value is set is stored and read back as
        /// given.
        /// </summary>
        public double AvatarFontSize
        {
            get => GetValue(AvatarFontSizeProperty);
            set => SetValue(AvatarFontSizeProperty, value);
        }

        public Thickness AvatarLabelMargin
        {
            get => GetValue(AvatarLabelMarginProperty);
            set => SetValue(AvatarLabelMarginProperty, value);
        }

        /// <summary>
        /// The registration has no default, so this getter returns null until a family is set.
        /// </summary>
        public FontFamily? AvatarFontFamily
        {
            get => GetValue(AvatarFontFamilyProperty);
            set => SetValue(AvatarFontFamilyProperty, value);
        }

        public string AvatarName
        {
            get => GetValue(AvatarNameProperty);
            set => SetValue(AvatarNameProperty, value);
        }

        public IImage? AvatarImage
        {
            get => GetValue(AvatarImageProperty);
            set => SetValue(AvatarImageProperty, value);
        }

        public Geometry? AvatarClipGeometry
        {
            get => GetValue(AvatarClipGeometryProperty);
            set => SetValue(AvatarClipGeometryProperty, value);
        }

        public double AvatarImageSize
        {
            get => GetValue(AvatarImageSizeProperty);
            set => SetValue(AvatarImageSizeProperty, value);
        }

        public CornerRadius AvatarImageRadius
        {
            get => GetValue(AvatarImageRadiusProperty);
            set => SetValue(AvatarImageRadiusProperty, value);
        }

        public bool AvatarImageVisibility
        {
            get => GetValue(AvatarImageVisibilityProperty);
            set => SetValue(AvatarImageVisibilityProperty, value);
        }

        public bool AvatarLabelVisibility
        {
            get => GetValue(AvatarLabelVisibilityProperty);
            set => SetValue(AvatarLabelVisibilityProperty, value);
        }

        public double AvatarPathIconSize
        {
            get => GetValue(AvatarPathIconSizeProperty);
            set => SetValue(AvatarPathIconSizeProperty, value);
        }

        public bool AvatarPathIconVisibility
        {
            get => GetValue(AvatarPathIconVisibilityProperty);
            set => SetValue(AvatarPathIconVisibilityProperty, value);
        }

        public Thickness AvatarPathIconMargin
        {
            get => GetValue(AvatarPathIconMarginProperty);
            set => SetValue(AvatarPathIconMarginProperty, value);
        }

        public Geometry? AvatarPathIconData
        {
            get => GetValue(AvatarPathIconDataProperty);
            set => SetValue(AvatarPathIconDataProperty, value);
        }

        /// <summary>
        /// Setting a flag to false changes only the stored value; colour, margin, size and icon are
        /// kept for when it turns on again.
        /// </summary>
        public bool BusyLampVisible
        {
            get => GetValue(BusyLampVisibleProperty);
            set => SetValue(BusyLampVisibleProperty, value);
        }

        public IBrush? BusyLampColour
        {
            get => GetValue(BusyLampColourProperty);
            set => SetValue(BusyLampColourProperty, value);
        }

        public Thickness BusyLampMargin
        {
            get => GetValue(BusyLampMarginProperty);
            set => SetValue(BusyLampMarginProperty, value);
        }

        public int BusyLampSize
        {
            get => GetValue(BusyLampSizeProperty);
            set => SetValue(BusyLampSizeProperty, value);
        }

        public bool BusyLampShowIcon
        {
            get => GetValue(BusyLampShowIconProperty);
            set => SetValue(BusyLampShowIconProperty, value);
        }

        public Geometry? BusyLampPresenceIcon
        {
            get => GetValue(BusyLampPresenceIconProperty);
            set => SetValue(BusyLampPresenceIconProperty, value);
        }

        public bool PresenceVisible
        {
            get => GetValue(PresenceVisibleProperty);
            set => SetValue(PresenceVisibleProperty, value);
        }

        public IBrush? PresenceColour
        {
            get => GetValue(PresenceColourProperty);
            set => SetValue(PresenceColourProperty, value);
        }

        public Thickness PresenceMargin
        {
            get => GetValue(PresenceMarginProperty);
            set => SetValue(PresenceMarginProperty, value);
        }
    }
}
