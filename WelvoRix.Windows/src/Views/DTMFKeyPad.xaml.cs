using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for DTMFKeyPad.xaml
    /// </summary>
    public partial class DTMFKeyPad : UserControl
    {
        /// <summary>
        /// Code-behind only; keys are handled by the XAML.
        /// </summary>
        public DTMFKeyPad()
        {
            InitializeComponent();
        }
    }
}
