/*
 * User control whose constructor only loads its markup-defined layout via InitializeComponent.
 */
using Avalonia.Controls;
using Prism.Mvvm;

namespace welvorix.avalonia;

public partial class AddXmppBuddyDialog : UserControl
{
    public AddXmppBuddyDialog()
    {
        this.InitializeComponent();
    }
}
