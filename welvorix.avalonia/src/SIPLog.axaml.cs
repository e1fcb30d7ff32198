/*
 * User control whose constructor loads its XAML markup, building the declared visual tree onto
 * this instance.
 */
using System.Collections.Concurrent;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using welvorix.avalonia.Resources.Languages;

namespace welvorix.avalonia;

public partial class SIPLog : UserControl
{
    public SIPLog()
    {
        // Markup-defined child controls exist only after this call returns.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
