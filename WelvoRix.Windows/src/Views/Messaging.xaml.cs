/*
 * Sets the containing window to 900 by 660 on Loaded, the point at which Window.GetWindow can
 * first find the window hosting this view.
 */
using System.Windows;

namespace WelvoRix.Windows.Views {
    /// <summary>
    /// Interaction logic for Messaging.xaml
    /// </summary>
    public partial class Messaging {

        public Messaging () {
            InitializeComponent();
            this.Loaded += DialogWindow_Loaded;
        }
        private void DialogWindow_Loaded (object sender, RoutedEventArgs e)
        {
            
            var window = Window.GetWindow (this);

            window.Height = 660;
            window.Width = 900;
        }
    }
}
