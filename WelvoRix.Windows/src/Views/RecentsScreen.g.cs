using System.Windows;
using WelvoRix.Core;

namespace WelvoRix.Windows.Views {
    public partial class RecentsScreen : System.Windows.Controls.UserControl {
        private bool userIsDraggingSlider;

        public RecentsScreen() {
            InitializeComponent();
        }

        private void TreeViewItem_MouseLeftButtonUp(object sender, System.Windows.RoutedEventArgs e) {
            var item = sender as System.Windows.Controls.TreeViewItem;
            if (item != null) {
                item.IsExpanded = !item.IsExpanded;
            }
            e.Handled = true;
        }

        private void RecentsTreeView_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e) {
            FrameworkElement fe = sender as System.Windows.Controls.TreeViewItem;
            if (fe.DataContext is CallSummary) {
                e.Handled = false;
            }
            else {
                e.Handled = true;
            } 
        }

        private void callType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // The call type chosen is bound to SelectedCallList; the command filters the list by it.
            var viewModel = this.DataContext as WelvoRix.Windows.ViewModels.RecentsScreenViewModel;
            viewModel?.AllCallsCommand.Execute(viewModel.SelectedCallList);
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            ((WelvoRix.Windows.ViewModels.RecentsScreenViewModel)this.DataContext).PositionCommand.Execute();
        }
    }
}
