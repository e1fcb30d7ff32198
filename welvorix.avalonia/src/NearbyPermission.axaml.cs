/*
 * Avalonia user control whose constructor only builds its content from the paired XAML markup.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class NearbyPermission : UserControl
{
    public NearbyPermission()
    {
        InitializeComponent();
    }
}
