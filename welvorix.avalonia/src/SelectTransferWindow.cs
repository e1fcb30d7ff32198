using Avalonia.Controls;
using Prism.Dialogs;

namespace welvorix.avalonia
{
    /// <summary>
    /// Dialog window "SelectTransferWindow" for choosing a transfer target. The dialog service puts the dialog's view in as the content.
    /// </summary>
    public class SelectTransferWindow : Window, IDialogWindow
    {
        public SelectTransferWindow()
        {
            Width = 400;
            Height = 550;
            CanResize = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Background = Avalonia.Media.Brushes.White;
        }

        public IDialogResult Result { get; set; }
    }
}
