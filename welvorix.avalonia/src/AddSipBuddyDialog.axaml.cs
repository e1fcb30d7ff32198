/*
 * Avalonia user control whose layout and controls come from its XAML.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class AddSipBuddyDialog : UserControl
{
    public AddSipBuddyDialog()
    {
        // Loads the XAML layout; without it the control stays empty.
        InitializeComponent();
    }
}
