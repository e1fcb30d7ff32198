/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class NotificationsPermission : UserControl
{
    public NotificationsPermission()
    {
        InitializeComponent();
    }
}
