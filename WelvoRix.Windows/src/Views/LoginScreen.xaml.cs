using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// The interaction logic for LogInScreen.xaml
    /// </summary>
    public partial class LoginScreen
    {
       /// <summary>
       /// Only the XAML is loaded here; the control holds no state of its own.
       /// </summary>
       public LoginScreen()
        {
            InitializeComponent();

        }
    }
}
