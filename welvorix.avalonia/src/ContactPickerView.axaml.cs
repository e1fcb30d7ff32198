/*
 * Code-behind for a contact list view that passes the first newly selected person to its
 * ContactPickerViewModel.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using welvorix.core;

namespace welvorix.avalonia;

public partial class ContactPickerView : UserControl
{
    public ContactPickerView()
    {
        InitializeComponent();
    }
    
    private void ContactList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Nothing happens when the data context is another type, when the selection was only
        // cleared, or when the first added item is not a PersonModel.
        if (DataContext is ContactPickerViewModel vm &&
            e.AddedItems.Count > 0 &&
            e.AddedItems[0] is PersonModel contact)
        {
            vm.OnContactTapped(contact);
        }
    }

}
