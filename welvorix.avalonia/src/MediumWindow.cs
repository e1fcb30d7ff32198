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
            // Wide enough for the import dialog's 400-px fields with its Browse button beside them.
            Width = 560;
            Height = 500;
            CanResize = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Background = Avalonia.Media.Brushes.White;
        }

        public IDialogResult Result { get; set; }
    }
}
