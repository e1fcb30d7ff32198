using Prism.Services.Dialogs;
using System.Windows;

namespace WelvoRix.Windows.Views.Dialogs
{
    /// <summary>
    /// Host window for dialogs shown under the window name "VideoWindowHolder"; Result carries the outcome back.
    /// </summary>
    public class VideoWindowHolder : Window, IDialogWindow
    {
        public VideoWindowHolder()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            SetBinding(TitleProperty, "Title");
        }

        public IDialogResult Result { get; set; }
    }
}
