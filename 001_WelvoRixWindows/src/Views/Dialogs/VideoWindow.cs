using System.Windows.Controls;

namespace WelvoRix.Windows.Views.Dialogs
{
    /// <summary>
    /// View of the video dialog shown in VideoWindowHolder (VideoWindowViewModel); its content comes from the view model.
    /// </summary>
    public class VideoWindow : UserControl
    {
        public VideoWindow()
        {
            SetBinding(ContentProperty, "Title");
        }
    }
}
