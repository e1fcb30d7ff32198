/*
 * Avalonia user control whose constructor only loads its companion XAML layout via
 * InitializeComponent.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class RoomActionPicker : UserControl
{
    public RoomActionPicker()
    {
        InitializeComponent();
    }
}
