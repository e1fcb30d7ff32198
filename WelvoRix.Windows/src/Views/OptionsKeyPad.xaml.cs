/*
 * Key pad control that raises one bubbling KeyPadTap routed event for each click handled by
 * KeyPadClick, so parent elements can handle taps without knowing which button was pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for OptionsKeyPad.xaml
    /// </summary>
    public partial class OptionsKeyPad : UserControl
    {
        public static readonly RoutedEvent KeyPadEvent = EventManager.RegisterRoutedEvent("KeyPadTap", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(OptionsKeyPad));

        public event RoutedEventHandler KeyPadTap { add { AddHandler(KeyPadEvent, value); } remove { RemoveHandler(KeyPadEvent, value); } }
        #region constructor
        public OptionsKeyPad()
        {
            InitializeComponent();
            Focusable = true;
            // Focusable must be true for Keyboard.Focus to succeed, and focus is taken on Loaded,
            // once the control is in the tree.
            Loaded += (s, e) => { Keyboard.Focus(this); };
        }
        #endregion constructor

        private void KeyPadClick(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(KeyPadEvent, this));
        }

    }

}
