/*
 * Sizes the window hosting the rule editor to 400 by 400 on load, when the view is first inside
 * it, and sets its startup location to the screen center.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for EditRule.xaml
    /// </summary>
    public partial class EditRule : UserControl
    {
        public EditRule()
        {

            InitializeComponent();
            this.Loaded += DialogWindow_Loaded;
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var parent = Window.GetWindow(this);
            parent.Height = 400;
            parent.Width = 400;
            parent.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        }
    }
}
