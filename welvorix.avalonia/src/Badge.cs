/*
 * Declares a templated badge control with two styled properties for its template to render: a
 * brush, null by default, and a text that defaults to the literal "BadgeText".
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace welvorix.avalonia
{
    public class Badge : TemplatedControl
    {
        public static readonly StyledProperty<IBrush?> BadgeColorProperty =
           AvaloniaProperty.Register<Badge, IBrush?>(nameof(BadgeColor));

        public static readonly StyledProperty<string> BadgeTextProperty =
            AvaloniaProperty.Register<Badge, string>(nameof(BadgeText), "BadgeText");

        public IBrush? BadgeColor
        {
            // Both accessors only forward to the property system.
            get { return GetValue(BadgeColorProperty); }
            set { SetValue(BadgeColorProperty, value); }
        }

        public string BadgeText
        {
            get { return GetValue(BadgeTextProperty); }
            set { SetValue(BadgeTextProperty, value); }
        }

    }
}
