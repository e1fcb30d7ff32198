/*
 * Window that hosts Prism dialog content: its own buttons close, minimise and toggle maximise, and
 * each IDialogWindow member is passed explicitly through to the Window member of the same name,
 * adding no logic of its own.
 */
using Prism.Services.Dialogs;
using System;
using System.ComponentModel;
using System.Windows;


namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for NoLogoWindow.xaml
    /// </summary>
    public partial class NoLogoWindow : Window, IDialogWindow
    {

        public NoLogoWindow()
        {
            InitializeComponent();
            // MyTitle is get-only, so the constructor is the one place it can be set.
            MyTitle = "Title";
        }

        /// <summary>
        /// The window itself never assigns this; it is set and read by whatever shows the window as
        /// a dialog.
        /// </summary>
        public IDialogResult Result { get; set; }

        public string MyTitle { get; }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MenuClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Maximized and Minimized both go back to Normal; only Normal goes to Maximized.
        /// </summary>
        private void MaximizeClick(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
            }
        }

        private void MinimizeClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        #region IDialogWindow interface
        /// <summary>
        /// Explicit implementations are reached only through the interface, so the window's own
        /// members stay as they are; each one forwards to base.
        /// </summary>
        Object IDialogWindow.Content { get => base.Content; set => base.Content = value; }
        void IDialogWindow.Close() => Close();
        Window IDialogWindow.Owner { get => base.Owner; set => base.Owner = value; }
        void IDialogWindow.Show() => Show();
        bool? IDialogWindow.ShowDialog() => ShowDialog();
        object IDialogWindow.DataContext { get => base.DataContext; set => base.DataContext = value; }
        event RoutedEventHandler IDialogWindow.Loaded { add => base.Loaded += value; remove => base.Loaded -= value; }
        event EventHandler IDialogWindow.Closed { add => base.Closed += value; remove => base.Closed -= value; }
        event CancelEventHandler IDialogWindow.Closing { add => base.Closing += value; remove => base.Closing -= value; }
        Style IDialogWindow.Style { get => base.Style; set => base.Style = value; }
        #endregion
    }
}
