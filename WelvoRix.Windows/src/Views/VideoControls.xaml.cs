using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// The video call's controls (VideoControlsViewModel), shown in the video dialog (VideoWindow).
    /// </summary>
    public partial class VideoControls : UserControl
    {
        public VideoControls()
        {
            InitializeComponent();
        }
    }
}
