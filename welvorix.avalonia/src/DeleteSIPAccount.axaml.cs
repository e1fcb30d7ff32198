/*
 * Avalonia user control with no logic beyond loading its XAML markup.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class DeleteSIPAccount : UserControl
{
    public DeleteSIPAccount()
    {
        // Builds the controls declared in the paired XAML file.
        InitializeComponent();
    }
}
