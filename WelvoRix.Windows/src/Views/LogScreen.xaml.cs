/*
 * Sizes the host window to 960 by 640 once this view has loaded, because only then can
 * Window.GetWindow find the window that contains it.
 */
using System.Windows;

namespace WelvoRix.Windows.Views {
    /// <summary>
    /// Interaction logic for LogScreen.xaml
    /// </summary>
    public partial class LogScreen {
        public LogScreen () {
            InitializeComponent();
            this.Loaded += DialogWindow_Loaded;
        }
        private void DialogWindow_Loaded (object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);

            window.Height = 640;
            window.Width = 960;
        }
    }
}
