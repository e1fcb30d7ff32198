/*
 * Avalonia user control whose content comes from its XAML markup, loaded on construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
namespace welvorix.avalonia;

public partial class MessageDetailEmpty : UserControl
{
    public MessageDetailEmpty()
    {
        // Loads the markup; without this call the control has no content.
        this.InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
