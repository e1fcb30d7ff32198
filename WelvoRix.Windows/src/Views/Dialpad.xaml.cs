using System.Windows.Controls;
using System.Windows.Input;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for Dialpad.xaml
    /// </summary>
    public partial class Dialpad : UserControl
    {
        public Dialpad()
        {
            InitializeComponent();
            // Without Focusable, Keyboard.Focus would not give this control key input.
            Focusable = true; // Allow the control to receive keyboard focus
            // Runs on Loaded because focus cannot go to a control before it is in a window.
            Loaded += (s, e) => Keyboard.Focus(this); // Focus on load
        }
    }
}
