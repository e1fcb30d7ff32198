/*
 * Navigation-based version of the account picker for new buddies. OnNavigatedTo takes the rows
 * from the "Accounts" navigation parameter. Choosing an XMPP row opens the XMPP add form, and any
 * other type opens the SIP form. On Windows, macOS and Linux the dialog-style form is loaded into
 * the ContactDetailView region and a "DetailMode" view-mode notification is published; on other
 * platforms the full-screen view replaces MasterDetailView. Back returns to the contacts screen,
 * using the same platform split as AddXmppBuddyViewModel.
 */
using System.Collections.ObjectModel;
using System;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using welvorix.core;

namespace welvorix.avalonia
{
    public class BuddyTypePickerViewModel : ViewModelBase
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _ea;
        private ObservableCollection<BuddyAccountItem> _accounts = new();

        public ObservableCollection<BuddyAccountItem> Accounts
        {
            get => _accounts;
            set => SetProperty(ref _accounts, value);
        }

        public DelegateCommand<BuddyAccountItem> SelectAccountCommand { get; }
        public DelegateCommand BackCommand { get; }

        public BuddyTypePickerViewModel(IRegionManager regionManager, IEventAggregator ea)
        {
            _regionManager = regionManager;
            _ea = ea;
            SelectAccountCommand = new DelegateCommand<BuddyAccountItem>(SelectAccount);
            BackCommand = new DelegateCommand(NavigateBack);
        }

        private void SelectAccount(BuddyAccountItem? account)
        {
            if (account == null)
                return;

            // The match is on the exact string "XMPP"; every other type, including an empty one,
            // falls through to the SIP screens.
            var viewName = account.AccountType == "XMPP" ? "AddXmppBuddyView" : "AddSipBuddyView";
            var dialogName = account.AccountType == "XMPP" ? "AddXmppBuddyDialog" : "AddSipBuddyDialog";

            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                Console.WriteLine($"[BuddyPicker] Navigating ContactDetailView to {dialogName}");
                _regionManager.RequestNavigate("ContactDetailView", dialogName);
                // Published after the navigation request, to switch the layout into detail mode
                // now that the form is in the detail region.
                _ea.GetEvent<ViewModeNotification>().Publish("DetailMode");
            }
            else
            {
                // Non-desktop platforms replace the whole master-detail region with the
                // full-screen add view.
                _regionManager.RequestNavigate("MasterDetailView", viewName);
            }
        }

        private void NavigateBack()
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux())
            {
                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreenTablet");
            }
            else
            {
                _regionManager.RequestNavigate("MasterDetailView", "ContactsScreen");
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Without the parameter, the previously set list stays in place.
            if (navigationContext.Parameters.ContainsKey("Accounts"))
            {
                Accounts = navigationContext.Parameters.GetValue<ObservableCollection<BuddyAccountItem>>("Accounts");
            }
        }
    }
}
