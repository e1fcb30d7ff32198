using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using welvorix.avalonia.ViewModels;

namespace welvorix.avalonia;

public partial class VoiceMessagesTablet : UserControl
{
    public VoiceMessagesTablet()
    {
        // Loads the AXAML layout; its bindings expect a VoiceMessagesViewModel DataContext.
        InitializeComponent();
    }
}
