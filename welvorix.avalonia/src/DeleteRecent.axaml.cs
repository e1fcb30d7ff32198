/*
 * Code-behind for a user control that builds its content from markup.
 */
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class DeleteRecent : UserControl {
    public DeleteRecent() {
        // Loads the XAML layout, so the control is empty without this call.
        InitializeComponent();
    }
}
