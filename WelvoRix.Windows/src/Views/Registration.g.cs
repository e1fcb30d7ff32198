using System;
using System.Windows;

namespace WelvoRix.Windows.Views {
    public partial class Registration : System.Windows.Controls.UserControl {
        public Registration() {
            InitializeComponent();

        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e) {
        }

        private void SaveAccount_Click(object sender, EventArgs e) {
        }

        private void CancelAccount_Click(object sender, EventArgs e) {
        }
    }
}
