/*
 * Defines a button that can raise a bubbling Tap routed event, which travels from the button up
 * through its ancestors to any handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    public class EndCallButton : Button
    {
        public static readonly RoutedEvent TapEvent = EventManager.RegisterRoutedEvent("Tap", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EndCallButton));

        public event RoutedEventHandler Tap
        {
            add { AddHandler(TapEvent, value); }
            remove { RemoveHandler(TapEvent, value); }
        }

        /// <summary>
        /// Runs the handlers added through Tap or AddHandler(TapEvent) on this button or on its
        /// ancestors.
        /// </summary>
        public void RaiseTapEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(EndCallButton.TapEvent);
            RaiseEvent(newEventArgs);
        }
    }
}
