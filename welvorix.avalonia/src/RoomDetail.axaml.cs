/*
 * Avalonia user control whose constructor only builds its interface from the XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace welvorix.avalonia;
using Avalonia.Markup.Xaml;

public partial class RoomDetail : UserControl
{
    public RoomDetail()
    {
        InitializeComponent();
    }

}
