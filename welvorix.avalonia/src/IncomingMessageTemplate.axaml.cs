/*
 * Code-behind for a message template control whose constructor only loads its XAML markup and adds
 * no other behavior.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Material.Icons;
using Material.Icons.Avalonia;
using welvorix.core;
using welvorix.avalonia.Resources.Languages;
using Avalonia.Layout;

namespace welvorix.avalonia;

public partial class IncomingMessageTemplate : UserControl
{
    public IncomingMessageTemplate()
    {
        InitializeComponent();               
    }

    /// <summary>
    /// Builds the control's visual tree from its markup at runtime through AvaloniaXamlLoader.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
