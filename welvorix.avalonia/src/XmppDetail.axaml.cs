/*
 * Avalonia user control that loads its layout from its XAML markup when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class XmppDetail : UserControl
{
    public XmppDetail()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
