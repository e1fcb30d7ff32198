using WelvoRix.Core;
using WelvoRix.Windows.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for ContactsScreen.xaml
    /// </summary>
    public partial class ContactsScreen : UserControl
    {
        /// <summary>
        /// Code-behind only; the view model is reached through DataContext, which must be a
        /// ContactsScreenViewModel.
        /// </summary>
        public ContactsScreen()
        {
            InitializeComponent();
        }

        private void ListViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var item = sender as ListBoxItem;
            if (item != null)
            {
                // Casts throw if the item or view DataContext is not the expected type.
                var person = (PersonModel)item.DataContext;

                var viewModel = (ContactsScreenViewModel)DataContext;
                viewModel.SelectedCommand.Execute(person);
            }
        }

        private void Group_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The chosen group is bound to SelectedGroup; the command applies it to the list.
            (DataContext as ContactsScreenViewModel)?.GroupChangedCommand.Execute();
        }
    }
}
