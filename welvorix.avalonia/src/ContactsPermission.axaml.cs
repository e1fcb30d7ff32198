/*
 * Avalonia user control with no logic of its own; its visuals come entirely from XAML.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class ContactsPermission : UserControl
{
    public ContactsPermission()
    {
        InitializeComponent();
    }
}
