using Avalonia.Controls;
using welvorix.core;

namespace welvorix.avalonia;

public partial class SIPAccountsTablet : UserControl
{
    public SIPAccountsTablet()
    {
        InitializeComponent();
    }
    
    private void SIPAccounts_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox accounts)
        {
            var items = e.AddedItems;
            if (items != null && items.Count > 0)
            {
                if (items[0] is Profile selectedItem)
                    ((SIPAccountsViewModel)DataContext!).EditSIPAccountCommand.Execute(selectedItem);

                // Clearing the selection lets the same account be tapped again; the
                // SelectionChanged this raises has no added items, so the count check skips it.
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

                // Same reset as for the SIP list.
                accounts.SelectedItem = null;
            }
        }
    }
}
