using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WelvoRix
{
    public partial class RegisterPage : UserControl
    {
        public RegisterPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Provides access to the <code>PasswordBox</code>
        /// so that its value is only provided via a <code>SecureString</code>.
        /// </summary>
        public SecureString SecurePassword
        {
            // The value is read on each access, so it reflects whatever is typed at that moment.
            get { return PasswordText.SecurePassword; }
        }
    }
}
