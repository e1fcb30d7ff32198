/*
 * Code-behind for a user control whose layout comes from XAML markup.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class ChatRoomsTablet : UserControl
{
    public ChatRoomsTablet()
    {
        // Builds the child controls from the matching XAML before the control is used.
        InitializeComponent();
    }
}
