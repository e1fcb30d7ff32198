/*
 * Code-behind that loads the control's XAML through InitializeComponent, which builds its elements
 * and wires the named handlers declared in this class.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for Push.xaml
    /// </summary>
    public partial class Push : UserControl
    {
        public Push()
        {
            InitializeComponent();
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void SaveAccount_Click(object sender, EventArgs e)
        {

        }

        private void CancelAccount_Click(object sender, EventArgs e)
        {

        }
    }
}
