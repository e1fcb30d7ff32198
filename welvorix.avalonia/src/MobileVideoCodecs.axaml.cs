/*
 * Avalonia user control code-behind whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class MobileVideoCodecs : UserControl
{
    public MobileVideoCodecs()
    {
        // Must run first so the XAML-declared child controls exist.
        InitializeComponent();
    }
}
