using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// View of the voice mail screen the "TabRegion" navigates to (VoiceMessagesViewModel); its content comes from the view model.
    /// </summary>
    public partial class VoiceMessages : UserControl
    {
        public VoiceMessages()
        {
            InitializeComponent();
        }
    }
}
