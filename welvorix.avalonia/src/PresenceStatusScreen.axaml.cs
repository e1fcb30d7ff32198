/*
 * Builds this user control from its paired XAML when constructed.
 */
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class PresenceStatusScreen : Avalonia.Controls.UserControl
{
    public PresenceStatusScreen()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Applies the markup paired with this class to this instance.
    /// </summary>
    private void InitializeComponent()
    {
        global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    }
}
