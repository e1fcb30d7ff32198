using System.Windows.Controls;
using WelvoRix.Windows.ViewModels;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for Devices.xaml
    /// </summary>
    public partial class Devices : UserControl
    {
        /// <summary>
        /// Code-behind only; the lists' choices run the view model's device commands below.
        /// </summary>
        public Devices()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A device picked from an open list is applied to the engine at once (the command saves
        /// the preferences, which closes the dialog). Selections the binding makes when the lists
        /// are filled or refreshed, or cleared when the dialog closes, happen with the list shut.
        /// </summary>
        private void PlayoutDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).IsDropDownOpen && DataContext is PreferencesScreenViewModel vm)
            {
                vm.PlayoutDeviceChangedCommand.Execute();
            }
        }

        private void RecordDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).IsDropDownOpen && DataContext is PreferencesScreenViewModel vm)
            {
                vm.RecordDeviceChangedCommand.Execute();
            }
        }

        private void Camera_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).IsDropDownOpen && DataContext is PreferencesScreenViewModel vm)
            {
                vm.CameraChangedCommand.Execute();
            }
        }
    }
}
