/*
 * Declares a templated circle control whose only setting is a StateColour brush, null by default,
 * kept in Avalonia's property system for its template to paint.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace welvorix.avalonia
{
    public class PresenceCircle : TemplatedControl
    {
        public static readonly StyledProperty<IBrush?> StateColourProperty =
           AvaloniaProperty.Register<PresenceCircle, IBrush?>(nameof(StateColour));

        public IBrush? StateColour
        {
            get { return GetValue(StateColourProperty); }
            set { SetValue(StateColourProperty, value); }
        }
    }
}
