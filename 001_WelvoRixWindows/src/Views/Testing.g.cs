using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WelvoRix.Windows.ViewModels;

namespace WelvoRix.Windows.Views
{
    public partial class Testing : System.Windows.Controls.UserControl {
        public Testing() {
            InitializeComponent();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            ((PreferencesScreenViewModel)DataContext).VolumeCommand.Execute();
        }
    }
}
