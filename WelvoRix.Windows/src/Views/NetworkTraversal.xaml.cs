/*
 * Code-behind that only loads the control's XAML; it adds no handlers or state of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for NetworkTraversal.xaml
    /// </summary>
    public partial class NetworkTraversal : UserControl
    {
        public NetworkTraversal()
        {
            InitializeComponent();
        }
    }
}
