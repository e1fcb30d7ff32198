/*
 * Avalonia user control whose constructor builds its visual tree by loading the XAML markup
 * associated with this class.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;

namespace welvorix.avalonia;

public partial class SIPLoginTablet : UserControl
{
    public SIPLoginTablet()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Must run before any named child controls are accessed, since they only exist after loading.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
