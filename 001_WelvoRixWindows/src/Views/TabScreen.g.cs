using Prism.Events;
using WelvoRix.Core;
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
