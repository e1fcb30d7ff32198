/*
 * Code-behind that sizes its host window to 280 wide by 170 high once the control has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for NewGroup.xaml
    /// </summary>
    public partial class NewGroup : UserControl
    {
        public NewGroup()
        {
            InitializeComponent();
            Loaded += DialogWindow_Loaded;
        }

        /// <summary>
        /// Waits for Loaded, because GetWindow can find the host window only once the control sits
        /// in it.
        /// </summary>
        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window.Height = 170;
            window.Width = 280;
        }
    }
}
