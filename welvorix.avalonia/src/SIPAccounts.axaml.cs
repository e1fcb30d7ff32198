/*
 * Code-behind for an Avalonia user control that lists SIP and XMPP profiles and passes user
 * actions to a SIPAccountsViewModel held in DataContext. Pointer handlers tint the pressed
 * DockPanel and send its bound profile to the view model's pressed and released commands.
 * Selection handlers send the first newly selected profile to an edit command.
 */
using welvorix.core;
using Avalonia.Controls;
using welvorix.avalonia.Resources;

namespace welvorix.avalonia;

using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;

public partial class SIPAccounts : UserControl
{
    public SIPAccounts()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Casts sender to DockPanel and its DataContext to Profile, so attaching this handler
    /// elsewhere throws InvalidCastException; a missing view model or command just skips execution.
    /// </summary>
    private void Account_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        ((DockPanel)sender).Background = Brushes.WhiteSmoke;

        var item = ((DockPanel)sender).DataContext;
        ((SIPAccountsViewModel?)DataContext)?.AccountPressedCommand?.Execute((Profile)item);

    }

    /// <summary>
    /// Restores the White background set back from WhiteSmoke by the pressed handler.
    /// </summary>
    private void Account_OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        ((DockPanel)sender).Background = Brushes.White;
        
        var item = ((DockPanel)sender).DataContext;
        ((SIPAccountsViewModel?)DataContext)?.AccountReleasedCommand?.Execute((Profile)item);
    }

    /// <summary>
    /// Casts DataContext with the null-forgiving operator, so a null view model throws here, and
    /// the selection is left in place.
    /// </summary>
    private void SIPAccounts_OnSelected(object? sender, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.Count > 0)
        {
            var item = (Profile)e.AddedItems[0];
            ((SIPAccountsViewModel)DataContext!).EditSIPAccountCommand.Execute(item);
        }
    }
    
    /// <summary>
    /// Only the first added item is edited; a non-Profile item is skipped but the selection is
    /// still cleared. Clearing raises SelectionChanged again with no added items, which the count
    /// check ignores.
    /// </summary>
    private void SIPProfilesList_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox listBox)
        {
            var addedItems = e.AddedItems;
            if (addedItems is { Count: > 0 })
            {
                if (addedItems[0] is Profile profile)
                {
                    ((SIPAccountsViewModel)DataContext!).EditSIPAccountCommand.Execute(profile);
                }

                // clear selection so next tap works
                listBox.SelectedItem = null;
            }
        }
    }
    
    /// <summary>
    /// Same flow as the SIP pressed handler, but the item must be an XmppProfile.
    /// </summary>
    private void XmppAccount_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        ((DockPanel)sender).Background = Brushes.WhiteSmoke;

        var item = ((DockPanel)sender).DataContext;
        ((SIPAccountsViewModel?)DataContext)?.XmppAccountPressedCommand?.Execute((XmppProfile)item);

    }

    private void XmppAccount_OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        ((DockPanel)sender).Background = Brushes.White;
        
        var item = ((DockPanel)sender).DataContext;
        ((SIPAccountsViewModel?)DataContext)?.XmppAccountReleasedCommand?.Execute((XmppProfile)item);
    }

    /// <summary>
    /// Mirrors the SIP list handler, using XmppProfile and EditXmppAccountCommand.
    /// </summary>
    private void XmppProfilesList_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox listBox)
        {
            var addedItems = e.AddedItems;
            if (addedItems is { Count: > 0 })
            {
                if (addedItems[0] is XmppProfile xmppProfile)
                {
                    ((SIPAccountsViewModel)DataContext!).EditXmppAccountCommand.Execute(xmppProfile);
                }

                // clear selection so next tap works
                listBox.SelectedItem = null;
            }
        }
    }
}
