/*
 * Avalonia user control whose constructor builds its markup-defined content through
 * InitializeComponent.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace welvorix.avalonia;

public partial class DisplayContact : UserControl
{
    public DisplayContact()
    {
        InitializeComponent();
    }
}
