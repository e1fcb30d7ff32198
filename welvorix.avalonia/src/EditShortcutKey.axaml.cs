/*
 * Code-behind for an Avalonia user control; construction only loads its markup.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class EditShortcutKey : UserControl
{
    public EditShortcutKey()
    {
        // Builds the control tree from the paired AXAML layout.
        InitializeComponent();
    }
}
