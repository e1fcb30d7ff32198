/*
 * Sets the hosting window to 400 wide by 380 high once the shortcut key view loads, and sets that
 * window's startup location to the center of the screen.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for EditShortcutKey.xaml
    /// </summary>
    public partial class EditShortcutKey : UserControl
    {

        public EditShortcutKey()
        {

            InitializeComponent();
            this.Loaded += DialogWindow_Loaded;
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var parent = Window.GetWindow(this);
            parent.Height = 380;
            parent.Width = 400;
            parent.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        }
    }
}
