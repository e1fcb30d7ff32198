/*
 * Backs the dialog shown for an incoming room invitation. OnDialogOpened reads the room JID,
 * inviter JID, profile id and optional reason from the dialog parameters and builds the message
 * text. The Join and Decline commands then use the stored room and profile and close the dialog
 * through RequestClose, with OK or Cancel.
 */
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Linq;

namespace welvorix.avalonia
{
    public class RoomInviteDialogViewModel : BindableBase, IDialogAware
    {
        readonly IRegistrationControl _registrationControl;
        readonly ISettingsService _settingsService;

        private string _roomJid = string.Empty;
        private string _fromJid = string.Empty;
        private string _requestMessage = string.Empty;

        public string RequestMessage
        {
            get => _requestMessage;
            set => SetProperty(ref _requestMessage, value);
        }

        private int _profileId;

        public DelegateCommand JoinCommand { get; }
        public DelegateCommand DeclineCommand { get; }

        public RoomInviteDialogViewModel(IRegistrationControl registrationControl, ISettingsService settingsService)
        {
            _registrationControl = registrationControl;
            _settingsService = settingsService;
            JoinCommand = new DelegateCommand(JoinRoom);
            DeclineCommand = new DelegateCommand(Decline);
        }

        public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

        void JoinRoom()
        {
            var profile = _settingsService.XmppProfiles?.FirstOrDefault(p => p.Id == _profileId);
            if (profile != null)
            {
                // The nick is the local part of the profile JID; a JID without '@' gives the fixed
                // nick "user".
                var nick = profile.Jid.Contains('@')
                    ? profile.Jid[..profile.Jid.IndexOf('@')]
                    : "user";
                System.Console.WriteLine($"[INVITE-DLG] JoinRoom: room={_roomJid} as {nick}");
                _registrationControl.XmppJoinRoom(_profileId, _roomJid, nick);
            }
            else
            {
                System.Console.WriteLine($"[INVITE-DLG] JoinRoom: no XMPP profile found for profileId={_profileId}");
            }
            // The dialog closes with OK even when no profile matched and no join was sent.
            CloseDialog("true");
        }

        void Decline()
        {
            CloseDialog("false");
        }

        protected virtual void CloseDialog(string parameter)
        {
            // Only "true", in any letter case, gives OK; any other value, null included, gives
            // Cancel.
            ButtonResult result = parameter?.ToLower() == "true" ? ButtonResult.OK : ButtonResult.Cancel;
            RequestClose.Invoke(new DialogResult(result));
        }

        /// <summary>
        /// Closing is never vetoed, and nothing is cleaned up when the dialog closes.
        /// </summary>
        public virtual bool CanCloseDialog() => true;
        public virtual void OnDialogClosed() { }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            _roomJid = parameters.GetValue<string>("roomJid") ?? string.Empty;
            _fromJid = parameters.GetValue<string>("fromJid") ?? string.Empty;
            _profileId = parameters.GetValue<int>("profileId");
            var reason = parameters.GetValue<string>("reason") ?? string.Empty;

            System.Console.WriteLine($"[INVITE-DLG] OnDialogOpened: room={_roomJid}, from={_fromJid}, profileId={_profileId}");

            // Both names drop everything from '@' on. For example, inviter "x@host" and room
            // "team@muc" give the text: x invited you to join "team". A non-empty reason follows
            // on a second line.
            var fromName = _fromJid.Contains('@')
                ? _fromJid[.._fromJid.IndexOf('@')]
                : _fromJid;
            var roomName = _roomJid.Contains('@')
                ? _roomJid[.._roomJid.IndexOf('@')]
                : _roomJid;

            RequestMessage = $"{fromName} invited you to join \"{roomName}\"";
            if (!string.IsNullOrEmpty(reason))
                RequestMessage += $"\n{reason}";
        }
    }
}
