using Avalonia.Controls;
using Prism.Dialogs;

namespace welvorix.avalonia
{
    /// <summary>
    /// Dialog window "MediumWindow" for taller dialogs (import contacts, forms). The dialog service puts the dialog's view in as the content.
    /// </summary>
    public class MediumWindow : Window, IDialogWindow
    {
        public MediumWindow()
        {
            Width = 400;
            Height = 500;
            CanResize = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Background = Avalonia.Media.Brushes.White;
        }

        public IDialogResult Result { get; set; }
    }
}
