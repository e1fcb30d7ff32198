/*
 * Code-behind whose constructor loads the XAML markup compiled for this control, building its
 * visual tree.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class AudioCodecs : UserControl
{
    public AudioCodecs()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
