/*
 * Fixes the hosting dialog window at 420 by 160 when the view loads, which is the point at which
 * the view sits in a window's tree.
 */
using WelvoRix.Core;
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for DeleteGroup.xaml
    /// </summary>
    public partial class DeleteGroup : UserControl
    {
        public DeleteGroup(IStringResource stringResource)
        {
            InitializeComponent();
            this.Loaded += DialogWindow_Loaded;
        }

        public string MyTitle { get; private set; }
        /// <summary>
        /// Uses the same 420 by 160 size as the contact and dial rule delete views.
        /// </summary>
        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var parent = Window.GetWindow(this);
            parent.Height = 160;
            parent.Width = 420;
        }
    }
}
