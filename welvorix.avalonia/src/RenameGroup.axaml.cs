/*
 * Avalonia user control whose constructor loads its matching XAML layout at runtime.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class RenameGroup : UserControl
{
    public RenameGroup()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
