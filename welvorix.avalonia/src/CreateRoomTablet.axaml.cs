/*
 * Avalonia user control whose constructor builds its content from XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class CreateRoomTablet : UserControl
{
    public CreateRoomTablet()
    {
        // Named controls from the markup are unavailable until this runs.
        InitializeComponent();
    }
}
