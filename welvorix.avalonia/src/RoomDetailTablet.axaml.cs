/*
 * Avalonia user control whose content is built from its paired markup.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class RoomDetailTablet : UserControl
{
    public RoomDetailTablet()
    {
        // Loads the markup-defined layout; named child controls exist only after this.
        InitializeComponent();
    }
}
