/*
 * Code-behind for a user control whose content comes from its paired markup.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class DetailFavoriteView : UserControl
{
    public DetailFavoriteView()
    {
        // Loads the markup's controls into this instance; without it the view stays empty.
        InitializeComponent();
    }
}
