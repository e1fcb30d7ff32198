/*
 * Loads the XAML for a notification control; all of its layout and behaviour live in the markup,
 * none in this code.
 */
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for MessageNotificationControl.xaml
    /// </summary>
    public partial class MessageNotificationControl: UserControl
    {
        public MessageNotificationControl ( )
        {
            InitializeComponent ( );
        }
    }

}
