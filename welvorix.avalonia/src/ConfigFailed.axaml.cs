/*
 * Code-behind for a user control whose constructor loads its XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class ConfigFailed : UserControl
{

    public ConfigFailed()
    {
        InitializeComponent();
    }
}
