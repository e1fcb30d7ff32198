using System.Windows.Input;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views {
    /// <summary>
    /// MessageList.xaml 的交互逻辑
    /// </summary>
    public partial class MessageList: System.Windows.Controls.UserControl {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public MessageList () {
            InitializeComponent();

        }

        /// <summary>
        /// The click has already selected the item (SelectedItem is bound to SelectedMessage);
        /// this shows its conversation. The DataContext must be the MessagingViewModel.
        /// </summary>
        private void ListViewItem_MouseLeftButtonUp (object sender, MouseButtonEventArgs e)
        {
            if (sender is ListViewItem item)
            {
                ((ViewModels.MessagingViewModel) DataContext).SelectedItemChangedCommand.Execute ((WelvoRix.Core.MessageSummary) item.DataContext);
            }
        }
    }
}
