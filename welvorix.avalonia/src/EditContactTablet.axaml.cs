/*
 * Code-behind for a contact-editing view that passes control events to the EditContactViewModel
 * held in DataContext. Group check boxes add or remove the group bound to their item, the groups
 * combo box is cleared after each pick, and a main-number pick sends its PersonDetail to the
 * primary-detail command.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;

namespace welvorix.avalonia;

public partial class EditContactTablet : UserControl
{
    public EditContactTablet()
    {
        InitializeComponent();
    }

    private void GroupCheckBox_OnIsCheckedChanged(object? sender, RoutedEventArgs e)
    {
        var checkBox = sender as CheckBox;
        if (checkBox != null)
        {
            // The group comes from the DataContext of the element that raised the event, which is
            // the item that check box is bound to.
            var group = ((Control)e.Source).DataContext as Group;
            var viewModel = (EditContactViewModel)DataContext!;
            
            // IsChecked is nullable, so an indeterminate (null) state falls to the remove branch.
            if (checkBox.IsChecked == true)
            {
                viewModel.AddGroupCommand.Execute(group);
            }
            else
            {
                viewModel.RemoveGroupCommand.Execute(group);
            }
        }
    }

    private void GroupsCombo_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        var comboBox = (ComboBox)sender;
        // Clearing the selection lets the same entry be picked again later.
        comboBox.SelectedItem = null;
    }

    private void MainNumber_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox)
        {
            var comboBox = (ComboBox)sender;
            var viewModel = (EditContactViewModel)DataContext!;
            // A cleared selection raises this event with a null item, which is skipped.
            if (comboBox.SelectedItem != null)
            {
                viewModel.PrimaryDetailChangedCommand.Execute((PersonDetail)comboBox.SelectedItem);
            }
        }
    }
}
