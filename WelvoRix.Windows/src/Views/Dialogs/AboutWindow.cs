using Prism.Services.Dialogs;
using System.Windows;

namespace WelvoRix.Windows.Views.Dialogs
{
    /// <summary>
    /// Host window for dialogs shown under the window name "AboutWindow"; Result carries the outcome back.
    /// </summary>
    public class AboutWindow : Window, IDialogWindow
    {
        public AboutWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            SetBinding(TitleProperty, "Title");
        }

        public IDialogResult Result { get; set; }
    }
}
