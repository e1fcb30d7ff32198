/*
 * Avalonia user control with no logic beyond loading its markup-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Templates;
using Avalonia.Media;

namespace welvorix.avalonia;

public partial class CreateRoom : UserControl
{
    public CreateRoom()
    {
        // Builds the controls declared in the paired markup before anything uses them.
        InitializeComponent();
    }
}
