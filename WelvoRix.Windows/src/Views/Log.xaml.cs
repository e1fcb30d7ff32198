using System.Windows;
using System.Windows.Controls;
using WelvoRix.Windows.ViewModels;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for Log.xaml
    /// </summary>
    public partial class Log : UserControl
    {
        /// <summary>
        /// Only the XAML is loaded here; the control holds no state of its own.
        /// </summary>
        public Log()
        {
            InitializeComponent();
        }
    }
}
