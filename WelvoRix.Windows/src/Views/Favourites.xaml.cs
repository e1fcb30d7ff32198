/*
 * Passes a clicked favourites entry to the view model: the ListBoxItem's DataContext, taken as a
 * PersonModel, goes to the SelectedCommand of this control's FavouritesViewModel.
 */
using WelvoRix.Core;
using WelvoRix.Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// The code behind for Favourites.xaml (UserControl)
    /// </summary>
    public partial class Favourites : UserControl
    {
        public Favourites()
        {
            InitializeComponent();
        }

        private void ListViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Senders other than a ListBoxItem are ignored; the casts below assume each
            // DataContext holds the stated type.
            if (sender is ListBoxItem item)
            {
             
                   PersonModel person = (PersonModel)item.DataContext;
                   ((FavouritesViewModel)DataContext).SelectedCommand.Execute(person);
                 
             }
        }
    }
}
