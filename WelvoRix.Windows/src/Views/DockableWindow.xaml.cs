/*
 * Serves as a Prism dialog host window with its own close, maximize and minimize buttons, and
 * keeps the dialog outcome in Result.
 */
using System;
using System.Windows;
using Prism.Services.Dialogs;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for DockableWindow.xaml
    /// </summary>
    public partial class DockableWindow : Window, IDialogWindow
    {
        public DockableWindow()
        {
            InitializeComponent();
            // MyTitle has no setter, so this value set in the constructor is its only value.
            MyTitle = "Title";
        }
        public IDialogResult Result { get; set; }
        public string MyTitle { get; }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MenuClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Toggles the state: a normal window is maximized, and a maximized or minimized one is
        /// restored to normal.
        /// </summary>
        private void MaximizeClick(object sender, RoutedEventArgs e)
        {
            if (WindowState.Equals(WindowState.Normal))
                WindowState = WindowState.Maximized;
            else
                WindowState = WindowState.Normal;
        }

        private void MinimizeClick(object sender, RoutedEventArgs e)
        {

            WindowState = WindowState.Minimized;
        }
    }
}
