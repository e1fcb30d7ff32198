/*
 * Relays group checkbox toggles in the contact editor to the view model's add and remove group
 * commands, and resets the groups combo box after every selection so it never keeps a chosen item.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using welvorix.core;

namespace welvorix.avalonia
{
    public partial class EditContact : UserControl
    {
        public EditContact()
        {
            this.InitializeComponent();
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        private void GroupCheckBox_OnIsCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox)
            {
                // Each checkbox's data context must be a Group, and the view's must be an
                // EditContactViewModel, or these casts throw.
                var group = (Group)((Control)e.Source!).DataContext!;
                var viewModel = (EditContactViewModel)DataContext!;
                // An indeterminate (null) state counts as unchecked, so it removes the group.
                if (checkBox.IsChecked ?? false)
                {
                    viewModel.AddGroupCommand.Execute(group);
                }
                else
                {
                    viewModel.RemoveGroupCommand.Execute(group);
                }
            }
        }

        /// <summary>
        /// Setting the selection to null raises this event again, but a second null assignment
        /// changes nothing, so it does not loop.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        private void GroupsCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((ComboBox)sender).SelectedItem = null;
        }
    }
}
