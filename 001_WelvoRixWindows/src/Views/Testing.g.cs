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
            // ValueChanged fires before the binding writes the new value back to SliderVolume, and
            // once more when the closing dialog clears the DataContext.
            if (DataContext is PreferencesScreenViewModel vm)
            {
                vm.SliderVolume = (int)e.NewValue;
                vm.VolumeCommand.Execute();
            }
        }
    }
}
