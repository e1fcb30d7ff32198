/*
 * Code-behind that loads this control's layout from XAML when constructed and adds no other
 * behaviour.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class OutgoingMessageTemplate : UserControl
{
    public OutgoingMessageTemplate()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
