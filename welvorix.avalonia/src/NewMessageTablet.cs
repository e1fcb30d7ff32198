/*
 * Code-behind for a message-composing control that turns key, text, tap and list-selection events
 * into commands on the NewMessageViewModel held in its DataContext. Handlers cast DataContext to
 * that view model, so it must be set before events arrive; tapping a contact and selecting one in
 * the list both end in ContactSelectedCommand.
 */
using Avalonia.Controls;
using Avalonia.Input;
using welvorix.core;

namespace welvorix.avalonia;

public partial class NewMessageTablet : UserControl
{
    public NewMessageTablet()
    {
        InitializeComponent();    
    }
    
    private void ColonBox_OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            var context = (NewMessageViewModel)DataContext!;
            context.KeyDownEnterCommand.Execute();
            if (context.ContactsVisible)
                context.ShowContactsCommand.Execute();
            // Marking Enter handled keeps it from reaching other handlers.
            e.Handled = true;
        }
    }
    
    private void SearchContact_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (sender is TextBox textBox)
        {
            ((NewMessageViewModel)DataContext!).TextChangedCommand.Execute(textBox.Text);
        }
    }
    
    private void MessageText_OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // On iOS and Android, Enter is consumed without sending, leaving SendButton_OnClick as
            // the way to send there.
            if (OperatingSystem.IsIOS() || OperatingSystem.IsAndroid())
            {
                e.Handled = true;
                return;
            }
            var context = (NewMessageViewModel)DataContext!;
            var message = context.PendingMessageText;
            context.SendKeyDownEnterCommand.Execute(message);
        }
    }
    
    private void SendButton_OnClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        var context = (NewMessageViewModel)DataContext!;
        var message = context.PendingMessageText;
        context.SendKeyDownEnterCommand.Execute(message);
    }
    
    private void Item_OnTapped(object? sender, TappedEventArgs e)
    {
        var ctrl = (Control?)e.Source;
        // Climbs from the tapped element, itself included, to the nearest StackPanel, whose
        // DataContext carries the item's PersonModel; a StackPanel must exist on that path.
        while (ctrl is not StackPanel)
        {
            ctrl = (Control?)ctrl!.Parent;
        }

        if (ctrl.DataContext is PersonModel model)
        {
            var context = (NewMessageViewModel)DataContext!;
            context.ContactSelectedCommand.Execute(model);
        }
    }

    private void MessageContactsList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is not ListBox listBox)
            return;

        var added = e.AddedItems;
        if (added is null || added.Count == 0)
            return;

        if (added[0] is PersonModel model
            && DataContext is NewMessageViewModel context)
        {
            context.ContactSelectedCommand.Execute(model);
        }

        // Clearing the selection lets the same contact be chosen again; the SelectionChanged this
        // raises has no added items and returns at the empty check.
        listBox.SelectedItem = null;
    }
}
