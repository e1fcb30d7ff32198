/*
 * Offers the XMPP buddy form to Prism's dialog service. The constructor forwards all five services
 * unchanged to AddXmppBuddyViewModel, and the IDialogAware members add only a close listener and
 * empty open and close hooks.
 */
using Prism.Dialogs;
using Prism.Events;
using Prism.Navigation.Regions;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    /// <summary>
    /// AddXmppBuddyDialog shown as a dialog: the same form as the page (AddXmppBuddyViewModel).
    /// </summary>
    public class AddXmppBuddyDialogViewModel : AddXmppBuddyViewModel, IDialogAware
    {
        public AddXmppBuddyDialogViewModel(IRegistrationControl registrationControl, ISettingsService settingsService,
            IRegionManager regionManager, IContactsService contactsService, IEventAggregator ea)
            : base(registrationControl, settingsService, regionManager, contactsService, ea)
        {
        }

        public DialogCloseListener RequestClose { get; } = new DialogCloseListener();
        /// <summary>
        /// Returning true lets the dialog close whenever it is asked to.
        /// </summary>
        public bool CanCloseDialog() => true;
        public void OnDialogClosed() { }
        public void OnDialogOpened(IDialogParameters parameters) { }
    }
}
