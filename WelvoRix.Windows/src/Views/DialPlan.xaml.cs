using System.Windows.Controls;
using System.Windows.Input;
using WelvoRix.Windows.ViewModels;
using WelvoRix.Core;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for DialPlan.xaml
    /// </summary>
    public partial class DialPlan : UserControl
    {
        public DialPlan()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Routes a click on a list item to the rule edit command.
        /// </summary>
        private void ListViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var item = sender as ListBoxItem;
            if (item != null)
            {
                var dialRule = (DialRule)item.DataContext;

                // The DataContext is cast to SIPDetailViewModel, not a DialPlan model; a mismatch
                // throws.
                var viewModel = (SIPDetailViewModel)DataContext;
                viewModel.EditRuleCommand.Execute(dialRule);
            }
        }
    }
}
