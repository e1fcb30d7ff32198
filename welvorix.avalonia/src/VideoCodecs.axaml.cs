/*
 * Code-behind for a user control whose content is defined in XAML and loaded on construction.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;

namespace welvorix.avalonia;
public partial class VideoCodecs : UserControl
{
    public VideoCodecs()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds this instance's content from its matching XAML at runtime.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
