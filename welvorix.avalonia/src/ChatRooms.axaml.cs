/*
 * Avalonia user control whose constructor builds the layout declared in its paired markup.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Threading;

namespace welvorix.avalonia;

public partial class ChatRooms : UserControl
{
    public ChatRooms()
    {
        InitializeComponent();
    }
}
