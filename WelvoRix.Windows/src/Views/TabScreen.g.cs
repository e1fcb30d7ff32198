using Prism.Events;
using WelvoRix.Core;
using WelvoRix.Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    public partial class TabScreen : UserControl 
    {
        private IEventAggregator _ea;

        public TabScreen(IEventAggregator ea)
        {
            InitializeComponent();
            
            ea.GetEvent<ContactsDockNotification>().Subscribe(HandleContactsDockEvent, ThreadOption.UIThread);
            ea.GetEvent<RecentsDockNotification>().Subscribe(HandleRecentsDockEvent, ThreadOption.UIThread);
            ea.GetEvent<FavouritesDockNotification>().Subscribe(HandleFavouritesDockEvent, ThreadOption.UIThread);

            _ea = ea;
        }

        /// <summary>
        /// An account picked once the screen is shown becomes the default; the selection the
        /// binding makes before that is the default already.
        /// </summary>
        private void AccountInfoComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsLoaded)
            {
                ((TabScreenViewModel)DataContext).ActiveAccountChangedCommand.Execute();
            }
        }

        private void HandleContactsDockEvent(bool dock)
        {
            if (dock) {
                TabControl.Items.Remove(ContactsTab);
            }
            else {
                TabControl.Items.Insert(1, ContactsTab);
            }
        }

        private void HandleRecentsDockEvent(bool dock)
        {
            if (dock) {
                TabControl.Items.Remove(RecentsTab);
            }
            else {
                TabControl.Items.Add(RecentsTab);
            }
        }

        private void HandleFavouritesDockEvent(bool dock)
        {
            if (dock) {
                TabControl.Items.Remove(FavouritesTab);
            }
            else {
                TabControl.Items.Insert(2, FavouritesTab);
            }
        }
    }

}
