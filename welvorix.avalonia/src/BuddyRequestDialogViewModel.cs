/*
 * Backs the dialog that answers an incoming XMPP subscription (buddy) request. OnDialogOpened
 * reads the requesting JID and the profile id from the dialog parameters and builds the prompt
 * text. Accept and Deny send the answer for that profile through the registration control, then
 * close the dialog with OK or Cancel.
 */
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class BuddyRequestDialogViewModel : BindableBase, IDialogAware
    {
        private readonly IRegistrationControl _registrationControl;
        private string _fromJid = string.Empty;
        /// <summary>
        /// Selects which XMPP account the answer is sent from; it comes from the "profileId" dialog
        /// parameter.
        /// </summary>
        private int _profileId;

        public string FromJid
        {
            get => _fromJid;
            set => SetProperty(ref _fromJid, value);
        }

        public int ProfileId
        {
            get => _profileId;
            set => SetProperty(ref _profileId, value);
        }

        private string _requestMessage = string.Empty;

        public string RequestMessage
        {
            get => _requestMessage;
            set => SetProperty(ref _requestMessage, value);
        }

        public DelegateCommand AcceptCommand { get; }
        public DelegateCommand DenyCommand { get; }

        public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

        public BuddyRequestDialogViewModel(IRegistrationControl registrationControl)
        {
            _registrationControl = registrationControl;
            AcceptCommand = new DelegateCommand(AcceptRequest);
            DenyCommand = new DelegateCommand(DenyRequest);
        }

        private void AcceptRequest()
        {
            // The answer is sent before the dialog closes, so the caller's result handler runs
            // after the response has been issued.
            _registrationControl.XmppRespondSubscription(ProfileId, FromJid, true);
            CloseDialog("true");
        }

        private void DenyRequest()
        {
            _registrationControl.XmppRespondSubscription(ProfileId, FromJid, false);
            CloseDialog("false");
        }

        protected virtual void CloseDialog(string parameter)
        {
            // "true" in any letter case gives OK. Anything else, including null, gives Cancel.
            var result = parameter?.ToLower() == "true" ? ButtonResult.OK : ButtonResult.Cancel;
            RequestClose.Invoke(new DialogResult(result));
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            FromJid = parameters.GetValue<string>("jid") ?? string.Empty;
            ProfileId = parameters.GetValue<int>("profileId");
            // The prompt text is built inline, not taken from AppResources.
            RequestMessage = $"{FromJid} wants to add you as a buddy";
        }
    }
}
