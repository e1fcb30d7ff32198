/*
 * Avalonia user control whose content is defined in its XAML markup.
 */
using Avalonia.Controls;

namespace welvorix.avalonia
{
    public partial class AlertsAndSounds : UserControl
    {
        public AlertsAndSounds()
        {
            // Loads that markup; child controls exist only afterwards.
            InitializeComponent();
        }
    }
}
