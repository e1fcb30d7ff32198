/*
 * Code-behind for a user control whose layout comes entirely from its XAML, loaded at
 * construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class OnboardingWelcome : UserControl
{
    public OnboardingWelcome()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
