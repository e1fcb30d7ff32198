/*
 * Avalonia user control that loads its AXAML-declared content when constructed.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class BuddyRequestDialog : UserControl
{
    public BuddyRequestDialog()
    {
        InitializeComponent();
    }
}
