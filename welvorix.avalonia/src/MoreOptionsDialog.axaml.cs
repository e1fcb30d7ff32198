/*
 * Backs a user control whose content is built from its paired XAML when it is constructed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Animation;

namespace welvorix.avalonia;

public partial class MoreOptionsDialog : UserControl
{
    public MoreOptionsDialog()
    {
        // Loading the XAML here makes its controls exist before any other code uses them.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
