/*
 * Resizes the dialog window hosting this view to 420 wide and 160 high when the view loads; at
 * construction the view is not yet inside any window.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for DeleteDialRule.xaml
    /// </summary>
    public partial class DeleteDialRule : UserControl
    {
        public DeleteDialRule()
        {
            InitializeComponent();
            this.Loaded += DialogWindow_Loaded;
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var parent = Window.GetWindow(this);
            parent.Height = 160;
            parent.Width = 420;
        }
    }
}
