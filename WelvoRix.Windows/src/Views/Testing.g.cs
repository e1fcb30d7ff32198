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

        /// <summary>
        /// The test uses the device picked from the open list; until then it uses the system's
        /// default, so the selections the binding makes (or clears on close) run nothing.
        /// </summary>
        private void PlayoutDevice_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (((ComboBox)sender).IsDropDownOpen && DataContext is PreferencesScreenViewModel vm)
            {
                vm.TestingPlayoutDeviceChangedCommand.Execute();
            }
        }

        private void RecordDevice_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (((ComboBox)sender).IsDropDownOpen && DataContext is PreferencesScreenViewModel vm)
            {
                vm.TestingRecordDeviceChangedCommand.Execute();
            }
        }
    }
}
