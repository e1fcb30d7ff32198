using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WelvoRix.Windows.Views
{
    public partial class ShortcutKeys : System.Windows.Controls.UserControl
    {
        public ShortcutKeys()
        {
            InitializeComponent();
        }
    }
}
