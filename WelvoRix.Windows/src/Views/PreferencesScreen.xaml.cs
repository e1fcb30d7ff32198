using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for PreferencesScreen.xaml
    /// </summary>
    public partial class PreferencesScreen : UserControl
    {
        public PreferencesScreen()
        {
            InitializeComponent();
            Loaded += DialogWindow_Loaded;
        }

        /// <summary>
        /// Sizes the hosting window to 1000 by 700; throws if not hosted in a Window.
        /// </summary>
        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window.Height = 700;
            window.Width = 1000;
        }

        /// <summary>
        /// ValueChanged fires for every step of a drag, so VolumeCommand runs many times per drag.
        /// It fires before the binding has written the new value back, hence SliderVolume is set here;
        /// and once more when the closing dialog clears the DataContext, which is passed over.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (DataContext is ViewModels.PreferencesScreenViewModel vm)
            {
                vm.SliderVolume = (int)e.NewValue;
                vm.VolumeCommand.Execute();
            }
        }
    }
}
