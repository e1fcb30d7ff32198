/*
 * Sizes the hosting dialog window to 420 wide by 170 high on load, ten units taller than the other
 * delete views, once the view is attached to that window.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for DeleteSIPAccount.xaml
    /// </summary>
    public partial class DeleteSIPAccount : UserControl
    {
        public DeleteSIPAccount()
        {
            InitializeComponent();
            this.Loaded += DialogWindow_Loaded;
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var parent = Window.GetWindow(this);
            parent.Height = 170;
            parent.Width = 420;
        }
    }
}
