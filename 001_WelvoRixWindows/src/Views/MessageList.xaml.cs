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
        /// Handler is wired but does nothing; item clicks go elsewhere.
        /// </summary>
        private void ListViewItem_MouseLeftButtonUp (object sender, MouseButtonEventArgs e)
        {
        }
    }
}
