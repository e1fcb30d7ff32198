/*
 * Forwards the push mode chosen in this control's combo box, by name, to the push mode command of
 * its SIPAccountsViewModel data context.
 */
using Avalonia.Controls;
using welvorix.core;

namespace welvorix.avalonia;


public partial class IncomingCallOptions : UserControl
{
    public IncomingCallOptions()
    {
        InitializeComponent();
    }
    private void PushModes_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox box)
        {
            // A null or non-PushMode selection is ignored, and the DataContext must be a
            // SIPAccountsViewModel when a mode is picked.
            if (box.SelectedValue is not PushMode selectedMode) return;
            (DataContext as SIPAccountsViewModel)!.PushModeChangedCommand.Execute(selectedMode.Name);
        }
    }   
}
