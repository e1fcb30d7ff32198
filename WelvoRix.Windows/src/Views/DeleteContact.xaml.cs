/*
 * Sizes the confirmation dialog that hosts this view to 420 by 160 once the view loads, because
 * only then can Window.GetWindow find the host window.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for DeleteContact.xaml
    /// </summary>
    public partial class DeleteContact : UserControl
    {
        public DeleteContact()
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
