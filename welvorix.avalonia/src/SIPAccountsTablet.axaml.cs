/*
 * Lists SIP and XMPP accounts and opens an entry's editor through the view model's commands when
 * it is tapped. A tunnelling pointer handler runs before selection and records whether the press
 * was a right click, so a right click on a SIP entry skips the editor.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using welvorix.core;

namespace welvorix.avalonia;

public partial class SIPAccountsTablet : UserControl
{
    public SIPAccountsTablet()
    {
        InitializeComponent();
        // A right click selects the item too; it opens the context menu (Delete) instead of the editor.
        SIPAccounts.AddHandler(PointerPressedEvent, (_, e) => _rightClick = e.GetCurrentPoint(null).Properties.IsRightButtonPressed, RoutingStrategies.Tunnel);
    }

    /// <summary>
    /// Rewritten on every press in the SIP list and read only by the SIP handler.
    /// </summary>
    private bool _rightClick;
    
    private void SIPAccounts_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox accounts)
        {
            var items = e.AddedItems;
            if (items != null && items.Count > 0)
            {
                // DataContext must be a SIPAccountsViewModel, or this cast throws.
                if (items[0] is Profile selectedItem && !_rightClick)
                    ((SIPAccountsViewModel)DataContext!).EditSIPAccountCommand.Execute(selectedItem);

                // Clearing raises another change with no added items, which the count check
                // ignores; it lets the same entry be tapped again.
                accounts.SelectedItem = null;
            }
        }
    }
    
    private void XmppAccounts_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox accounts)
        {
            var items = e.AddedItems;
            if (items != null && items.Count > 0)
            {
                if (items[0] is XmppProfile selectedItem)
                    ((SIPAccountsViewModel)DataContext!).EditXmppAccountCommand.Execute(selectedItem);

                accounts.SelectedItem = null;
            }
        }
    }
}
