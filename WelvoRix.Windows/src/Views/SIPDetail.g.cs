using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    public partial class SIPDetail : System.Windows.Controls.UserControl
    {
        public SIPDetail()
        {
            InitializeComponent();
            Loaded += DialogWindow_Loaded;
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window.Height = 700;
            window.Width = 1000;
        }
    }
}
