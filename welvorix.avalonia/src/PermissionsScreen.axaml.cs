/*
 * User control that builds its content from its XAML markup when constructed.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
namespace welvorix.avalonia;
public partial class PermissionsScreen : global::Avalonia.Controls.UserControl
{
    public PermissionsScreen()
    {
        // Passing true asks the generated initializer to load that markup.
        InitializeComponent(true);
    }
}
