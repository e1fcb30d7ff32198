/*
 * When the view loads, sizes the window hosting it to a fixed 170 high by 280 wide, so the
 * dialog's size is set here rather than by its host.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for RenameGroup.xaml
    /// </summary>
    public partial class RenameGroup
    {
        public RenameGroup()
        {
            InitializeComponent();
            Loaded += DialogWindow_Loaded;
        }
        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window.Height = 170;
            window.Width = 280;
        }
    }
}
