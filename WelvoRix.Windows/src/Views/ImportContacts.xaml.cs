using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for ImportContacts.xaml
    /// </summary>
    public partial class ImportContacts : UserControl
    {
        public ImportContacts()
        {
            InitializeComponent();
            this.Loaded += DialogWindow_Loaded;
        }


        /// <summary>
        ///  Set the  sizes of the DialogHost when Dialog appears
        /// </summary>
        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);


              // The import dialog's window is sized to 600 by 450 when it loads, overriding
              // whatever size the host had.
              window.Height = 450;
              window.Width = 600;
        }
    }
}
