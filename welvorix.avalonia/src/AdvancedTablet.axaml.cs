/*
 * User control that gets its visual content from markup; the constructor only triggers that load.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Layout;
using Avalonia.Platform.Storage;

using Serilog;


namespace welvorix.avalonia;

public partial class AdvancedTablet : UserControl
{
    public AdvancedTablet()
    {
        // Builds the child controls from the markup, so named elements exist only after this call
        // returns.
        InitializeComponent();
    }
}
