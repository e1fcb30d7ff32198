/*
 * Window that Prism's dialog service can host, since it implements IDialogWindow with a settable
 * Result. Its click handlers close it, minimize it, or switch it between maximized and normal.
 */
using Prism.Services.Dialogs;
using System.Windows;

namespace WelvoRix.Windows.Views {
    /// <summary>
    /// Interaction logic for MessagingWindow.xaml
    /// </summary>
    public partial class MessagingWindow: Window, IDialogWindow
    {
        public MessagingWindow ()
        {
            InitializeComponent ();
        }

        public IDialogResult Result { get; set; }

        private void CloseClick (object sender, RoutedEventArgs e)
        {
            Close ( );
        }

        /// <summary>
        /// Menu clicks are accepted but do nothing.
        /// </summary>
        private void MenuClick (object sender, RoutedEventArgs e)
        {
        }

        private void MaximizeClick (object sender, RoutedEventArgs e)
        {
            // From Minimized, as from Maximized, this returns the window to Normal.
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
