/*
 * Code-behind for the account settings view; it only loads the XAML and adds no sizing or event
 * handling.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for EditAccountSettings.xaml
    /// </summary>
    public partial class EditAccountSettings : UserControl
    {
        public EditAccountSettings()
        {
            InitializeComponent();
        }
    }
}
