/*
 * Avalonia user control whose constructor only loads its layout from the paired XAML.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Prism.Mvvm;

namespace welvorix.avalonia;

public partial class AddXmppBuddyView : UserControl
{
    public AddXmppBuddyView()
    {
        InitializeComponent();
    }
}
