using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for Devices.xaml
    /// </summary>
    public partial class Devices : UserControl
    {
        /// <summary>
        /// Code-behind only; behaviour lives in the XAML.
        /// </summary>
        public Devices()
        {
            InitializeComponent();
        }
    }
}
