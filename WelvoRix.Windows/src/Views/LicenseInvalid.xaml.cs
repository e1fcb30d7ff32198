using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// The interaction logic for LicenseInvalid.xaml
    /// </summary>
    public partial class LicenseInvalid : UserControl
    {
        public LicenseInvalid()
        {
            this.InitializeComponent();
            this.Loaded += DialogWindow_Loaded;
        }


        /// <summary>
        ///  Set the  sizes of the DialogHost when Dialog appears
        /// </summary>
        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);


              // The licence dialog uses the same fixed 560 by 182 window size as the error dialog.
              window.Height = 182;
              window.Width = 560;
        }
    }
}
