/*
 * Declares a templated circle control that holds a state brush, four independent icon flags and an
 * optional presence geometry, all as styled properties for its template to read. Every flag starts
 * false and the brush and geometry start null, so a fresh circle reports no colour and no icon.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace welvorix.avalonia
{
    public class BusyLampCircle : TemplatedControl
    {
        /// <summary>
        /// Null until set, so the circle has no state colour by default.
        /// </summary>
        public static readonly StyledProperty<IBrush?> StateColourProperty =
           AvaloniaProperty.Register<BusyLampCircle, IBrush?>(nameof(StateColour));

        /// <summary>
        /// The four flags are separate properties with no coupling, so nothing stops several of
        /// them being true at once.
        /// </summary>
        public static readonly StyledProperty<bool> ShowPhoneIconProperty =
            AvaloniaProperty.Register<BusyLampCircle, bool>(nameof(ShowPhoneIcon), false);

        public static readonly StyledProperty<bool> ShowChatIconProperty =
            AvaloniaProperty.Register<BusyLampCircle, bool>(nameof(ShowChatIcon), false);

        public static readonly StyledProperty<bool> ShowXMarkProperty =
            AvaloniaProperty.Register<BusyLampCircle, bool>(nameof(ShowXMark), false);

        public static readonly StyledProperty<bool> ShowConnectivityIconProperty =
            AvaloniaProperty.Register<BusyLampCircle, bool>(nameof(ShowConnectivityIcon), false);

        /// <summary>
        /// Null by default; setting it does not change any of the flags above.
        /// </summary>
        public static readonly StyledProperty<Geometry?> PresenceIconDataProperty =
            AvaloniaProperty.Register<BusyLampCircle, Geometry?>(nameof(PresenceIconData));

        public IBrush? StateColour
        {
            get { return GetValue(StateColourProperty); }
            set { SetValue(StateColourProperty, value); }
        }
        public bool ShowPhoneIcon
        {
            get => GetValue(ShowPhoneIconProperty);
            set => SetValue(ShowPhoneIconProperty, value);
        }
        public bool ShowChatIcon
        {
            get => GetValue(ShowChatIconProperty);
            set => SetValue(ShowChatIconProperty, value);
        }
        public bool ShowXMark
        {
            get => GetValue(ShowXMarkProperty);
            set => SetValue(ShowXMarkProperty, value);
        }
        public bool ShowConnectivityIcon
        {
            get => GetValue(ShowConnectivityIconProperty);
            set => SetValue(ShowConnectivityIconProperty, value);
        }
        /// <summary>
        /// Forwards straight to the property system, like the other accessors here.
        /// </summary>
        public Geometry? PresenceIconData
        {
            get => GetValue(PresenceIconDataProperty);
            set => SetValue(PresenceIconDataProperty, value);
        }
    }
}
