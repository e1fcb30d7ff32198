using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for CreateRule.xaml
    /// </summary>
    public partial class CreateRule : UserControl
    {
        /// <summary>
        /// Code-behind only; all behaviour comes from the XAML and its bindings.
        /// </summary>
        public CreateRule()
        {
            InitializeComponent();
        }
    }
}
