using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Platform;
using Avalonia.VisualTree;

namespace welvorix.avalonia;

public partial class MobileAudioCodecs : UserControl
{
    /// <summary>
    /// Both layouts bind MobileAudioCodecList; WelvoRixViewMode sets which one is visible.
    /// </summary>
    public MobileAudioCodecs()
    {
        InitializeComponent();
    }
}
