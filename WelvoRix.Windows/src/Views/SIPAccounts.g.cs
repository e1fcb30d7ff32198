using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WelvoRix.Core;
using WelvoRix.Windows.ViewModels;

namespace WelvoRix.Windows.Views
{
    public partial class SIPAccounts : System.Windows.Controls.UserControl {

        public SIPAccounts() {
            InitializeComponent();
            Loaded += DialogWindow_Loaded;
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e) {
            var window = Window.GetWindow(this);
            window.Height = 600;
            window.Width = 700;
        }

        private void ListViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            var item = sender as ListBoxItem;
            if (item != null) {
                var profile = (Profile)item.DataContext;
                ((SIPAccountsViewModel)DataContext).SelectedCommand.Execute(profile);
            }
        }
    }
}
