/*
 * Code-behind for the About screen user control; once the control has loaded, it resizes its
 * hosting window to 650 high by 350 wide.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for AboutScreen.xaml
    /// </summary>
    public partial class AboutScreen : UserControl
    {
        public AboutScreen()
        {
            InitializeComponent();
            // The resize waits for Loaded because Window.GetWindow finds the window by walking up
            // from the control, which needs the control placed in that window first.
            Loaded += DialogWindow_Loaded;
        }

        void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
 
            Window window = Window.GetWindow(this);
            window.Height = 650;
            window.Width = 350;
            
        }
    }
}
