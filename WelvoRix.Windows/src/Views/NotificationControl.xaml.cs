using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for NotificationControl.xaml
    /// </summary>
    public partial class NotificationControl : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; all content is declared there.
        /// </summary>
        public NotificationControl()
        {
            InitializeComponent();
        }
    }
}
