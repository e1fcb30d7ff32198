using Avalonia.Controls;
using Prism.Dialogs;

namespace welvorix.avalonia
{
    /// <summary>
    /// Dialog window "SmallWindow" for short dialogs (errors, confirmations). The dialog service puts the dialog's view in as the content.
    /// </summary>
    public class SmallWindow : Window, IDialogWindow
    {
        public SmallWindow()
        {
            Width = 400;
            Height = 250;
            CanResize = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Background = Avalonia.Media.Brushes.White;
        }

        public IDialogResult Result { get; set; }
    }
}
