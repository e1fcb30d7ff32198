/*
 * Gives the control a parameterless constructor that builds its content from markup.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class MessageDetailTablet : UserControl
{
    public MessageDetailTablet()
    {
        InitializeComponent();
    }
}
