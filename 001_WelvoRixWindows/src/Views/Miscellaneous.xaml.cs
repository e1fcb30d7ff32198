using System;
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for Miscellaneous.xaml
    /// </summary>
    public partial class Miscellaneous : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the tree declared in Miscellaneous.xaml; named elements stay
        /// null until it has run.
        /// </summary>
        public Miscellaneous()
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
