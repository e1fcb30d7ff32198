/*
 * Code-behind for a user control whose layout lives in XAML.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class VoiceMessagesTablet : UserControl
{
    public VoiceMessagesTablet()
    {
        // Builds the XAML-defined controls; they don't exist before this runs.
        InitializeComponent();
    }
}
