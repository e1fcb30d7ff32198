using System.Windows;
using System.Windows.Controls;
using WelvoRix.Core;
using WelvoRix.Windows.ViewModels;

namespace WelvoRix.Windows.Views
{
    public partial class SIPLogin : System.Windows.Controls.UserControl {

        public SIPLogin() {
            InitializeComponent();
        }
    }
}
