/*
 * Avalonia user control whose constructor only loads its markup.
 */
using System.CodeDom.Compiler;
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class NewGroup : UserControl
{
    public NewGroup()
    {
        // Loads the paired XAML, creating the declared child controls.
        InitializeComponent();
    }
}
