/*
 * Code-behind for an Avalonia user control; its whole layout is loaded from the paired XAML.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class ContactsDetailTablet : UserControl
{
    public ContactsDetailTablet()
    {
        InitializeComponent();
    }
}
