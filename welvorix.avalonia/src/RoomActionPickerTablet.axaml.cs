/*
 * Avalonia user control code-behind whose constructor only loads the layout from its XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class RoomActionPickerTablet : UserControl
{
    public RoomActionPickerTablet()
    {
        InitializeComponent();
    }
}
