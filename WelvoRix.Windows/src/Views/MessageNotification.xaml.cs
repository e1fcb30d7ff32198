/*
 * Code-behind for a notification view; apart from loading its XAML it holds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views {
    /// <summary>
    /// Interaction logic for MessageNotification.xaml
    /// </summary>
    public partial class MessageNotification: UserControl {
        public MessageNotification () {
            InitializeComponent();
        }
    }

}
