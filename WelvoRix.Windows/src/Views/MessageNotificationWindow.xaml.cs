/*
 * Window that Prism's dialog service can host through IDialogWindow and its settable Result. Its
 * button handlers close the window, minimize it, or switch it between maximized and normal.
 */
using Prism.Services.Dialogs;
using System.Windows;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for MessageNotificationWindow.xaml
    /// </summary>
    public partial class MessageNotificationWindow: Window, IDialogWindow
    {
        public IDialogResult Result { get; set; }

        public MessageNotificationWindow ( )
        {
            InitializeComponent ( );
        }

        private void CloseClick (object sender, RoutedEventArgs e)
        {
            Close ( );
        }

        /// <summary>
        /// Menu clicks are accepted but change nothing.
        /// </summary>
        private void MenuClick (object sender, RoutedEventArgs e)
        {
        }

        private void MaximizeClick (object sender, RoutedEventArgs e)
        {
            // Any state other than Normal, Minimized included, goes back to Normal rather than to
            // Maximized.
            if (WindowState == WindowState.Normal)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
            }
        }

        private void MinimizeClick (object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
    }
}
