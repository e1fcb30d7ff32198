/*
 * Avalonia user control whose constructor only builds the layout defined in markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class DeleteContact : UserControl
{
    public DeleteContact()
    {
        InitializeComponent();
    }
}
