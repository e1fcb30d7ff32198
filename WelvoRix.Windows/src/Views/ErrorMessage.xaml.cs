using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// The interaction logic for ErrorMessage.xaml
    /// </summary>
    public partial class ErrorMessage : UserControl
    {
        public ErrorMessage()
        {
            this.InitializeComponent();
            this.Loaded += DialogWindow_Loaded;
        }


        /// <summary>
        ///  Set the  sizes of the DialogHost when Dialog appears
        /// </summary>
        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);


              // The dialog host window takes a fixed 560 by 182 size once the control is loaded,
              // so the text block must fit that space.
              window.Height = 182;
              window.Width = 560;
        }
    }
}
