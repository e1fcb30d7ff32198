/*
 * Code-behind for a message-composing control that turns key presses, taps and list selections
 * into commands on the NewMessageViewModel held in DataContext. Return in the colon box runs the
 * enter command, then the show-contacts command if contacts are visible. Return in the message
 * text, or the send button, sends the pending text. A tap or list selection passes the chosen
 * PersonModel to the contact-selected command. Every handler except the selection handler casts
 * DataContext to the view model without checking it.
 */
using System.Collections;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using welvorix.core;

namespace welvorix.avalonia;

public partial class NewMessage : UserControl
{
    public NewMessage()
    {
        InitializeComponent();
    }
    
    private void ColonBox_OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            NewMessageViewModel vm = (NewMessageViewModel)DataContext!;
           
            vm.KeyDownEnterCommand.Execute();
            // ContactsVisible is read after the enter command has run, so it reflects any change
            // that command made.
            if (vm.ContactsVisible)
            {
                vm.ShowContactsCommand.Execute();
            }

            // Marking the event handled keeps the Return from reaching other handlers.
            e.Handled = true;
        }
    }

    private void MessageText_OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            // On iOS and Android, Return is swallowed without sending, so there the text is sent
            // through the send button.
            if (OperatingSystem.IsIOS() || OperatingSystem.IsAndroid())
            {
                e.Handled = true;
                return;
            }
            
            NewMessageViewModel vm = (NewMessageViewModel)DataContext!;

            string text = vm.PendingMessageText;
            vm.SendKeyDownEnterCommand.Execute(text);
        }
    }

    private void SendButton_OnClick(object? sender, RoutedEventArgs e)
    {
        NewMessageViewModel vm = (NewMessageViewModel)DataContext!;

        string text = vm.PendingMessageText;
        vm.SendKeyDownEnterCommand.Execute(text);
    }

    private void Item_OnTapped(object? sender, TappedEventArgs e)
    {
        Control source = (Control)e.Source!;
        // Walks up from the tapped element to the nearest StackPanel ancestor, whose DataContext
        // is taken as the tapped item.
        while (source is not StackPanel)
        {
            source = (Control) source.Parent!;
        }

        if (source.DataContext is PersonModel)
        {
            PersonModel person = (PersonModel) source.DataContext;
            NewMessageViewModel vm = (NewMessageViewModel)DataContext!;
            vm.ContactSelectedCommand.Execute(person);
        }
    }

    private void MessageContactsList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox listBox)
        {
            IList? added = e.AddedItems;
            // Only the first newly added item is used as the selected person.
            if (added is not null && added.Count > 0)
            {

                // The selected item is the person that was tapped  
                PersonModel? selectedPerson = added[0] as PersonModel;
                if (selectedPerson is not null)
                {
                    if (DataContext is NewMessageViewModel vm)
                    {
                        vm.ContactSelectedCommand.Execute(selectedPerson);
                    }
                }

                // Optionally reset the selection to allow re-selection  
                listBox.SelectedItem = null;
            }
        }
    }
}
