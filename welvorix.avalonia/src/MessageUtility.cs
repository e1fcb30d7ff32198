/*
 * Keeps SIP text conversations in stored MessageSummary records. Outgoing text is sent once per
 * number in a summary. Each incoming notification is filed under a matching one-number summary of
 * the same profile, or under a new summary. Both paths update the summary through the settings
 * service, request a save, and then publish the events the views listen to. The preferences read
 * at construction decide whether tones play. Any exception in either path is logged and dropped,
 * so the steps after it are skipped.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Extensions.Logging;
using Prism.Events;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    /// <summary>
    /// Sends and receives SIP text messages (SMS), plays the tones, and files each message under a
    /// stored conversation summary. Ported from the WPF app's MessageUtility; sent messages are
    /// outgoing (Incoming false) and received ones incoming, as the Avalonia views and
    /// XmppMessageUtility take them, and the open conversation is told through the same events.
    /// </summary>
    public class MessageUtility : IMessageUtility
    {
        readonly ISettingsService _settingsService;
        readonly IPhoneNumberUtils _phoneNumberUtils;
        readonly IAudioService _audioService;
        readonly IRegistrationControl _regControl;
        readonly ILookupContact _lookupContact;
        readonly IEventAggregator _ea;
        readonly ILogger<MessageUtility> _log;

        /// <summary>
        /// Taken from the first preferences entry at construction and not reloaded here. When there
        /// is none it is null, and no tones play.
        /// </summary>
        public Preferences UserPreferences { get; set; }

        public MessageUtility(ISettingsService settingsService, IPhoneNumberUtils phoneNumberUtils,
                              IRegistrationControl regControl, ILookupContact lookupContact, IAudioService audioService,
                              IEventAggregator ea, ILogger<MessageUtility> log)
        {
            _settingsService = settingsService;
            _audioService = audioService;
            _phoneNumberUtils = phoneNumberUtils;
            _regControl = regControl;
            _lookupContact = lookupContact;
            _ea = ea;
            _log = log;

            // Handled on the UI thread, so incoming messages are processed there alongside other
            // UI work.
            ea.GetEvent<IncomingMessageNotification>().Subscribe(HandleIncomingMessage, ThreadOption.UIThread);

            UserPreferences = settingsService.UserPreferences?.FirstOrDefault();
        }

        public ISettingsService Settings { get { return _settingsService; } }

        /// <summary>
        /// Sends one copy of the text to each number in the summary and keeps each returned message
        /// id as a MessageError entry, which MessageSuccess and MessageFailure later update.
        /// </summary>
        public void SendMessage(string message, ref MessageSummary summary, string contentType = null)
        {
            try
            {
                if (UserPreferences?.MessageSounds == true)
                {
                    _audioService.PlayMessageSendTone();
                }

                // Outgoing messages keep an empty RemoteUser, because the recipients live in the
                // summary's number list.
                var sentMessage = new TextMessage();
                sentMessage.Text = message;
                sentMessage.RemoteUser = "";
                sentMessage.Date = DateTime.Now;
                sentMessage.Incoming = false;

                // Each number gets its own send. With three numbers, three ids are added to
                // MessageErrors in list order. With an empty list nothing is sent, and taking the
                // first number's name below throws into the catch.
                foreach (var messageNumber in summary.MessageNumbersList)
                {
                    var msgId = ConstructMessage(sentMessage.Text, messageNumber, summary, contentType);
                    var messageError = new MessageError();
                    messageError.MessageId = msgId;
                    sentMessage.MessageErrors.Add(messageError);
                }

                // The summary is filed under the profile active at send time. Its preview text,
                // name and date come from this message.
                summary.Profile = Settings.ActiveProfile().ProfileId;
                summary.MessageList.Add(sentMessage);
                summary.Text = sentMessage.Text;
                summary.Name = summary.MessageNumbersList.First().Name;
                summary.Date = sentMessage.Date;

                // Stored first; then a save is requested and the views are told of the message and
                // the summary.
                Settings.UpdateMessageSummary(summary);
                _ea.GetEvent<SaveSettingsEvent>().Publish();
                _ea.GetEvent<OutgoingMessageReceived>().Publish(sentMessage);
                _ea.GetEvent<UpdateMessageSummary>().Publish(summary);
            }
            catch (Exception ex)
            {
                _log.LogError("MessageUtility.SendMessage error: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the id given by SendSimpleMessage for the active profile, which SendMessage
        /// records.
        /// </summary>
        public long ConstructMessage(string text, TextMessageNumberDetail tnd, MessageSummary summary, string contentType = null)
        {
            var p = Settings.ActiveProfile();

            var extension = tnd.Number;

            string destination;

            // A number containing letters is sent as typed. Any other number goes through
            // StripNumber first.
            if (_phoneNumberUtils.containsAlpha(extension))
            {
                destination = extension;
            }
            else
            {
                destination = _phoneNumberUtils.StripNumber(extension);
            }

            return _regControl.SendSimpleMessage(destination, p.ProfileId, text, contentType);
        }

        public void HandleIncomingMessage(TextMessageNotification note)
        {
            try
            {
                if (UserPreferences?.MessageSounds == true)
                {
                    _audioService.PlayMessageReceiveTone();
                }

                var args = new MessageSummary();
                var info = note._textinfo;
                var profile = note._profile;

                _log.LogInformation("Incoming message " + info.mText);

                var messageTnd = new TextMessageNumberDetail();

                // The contact's name and id are used only when the lookup gives exactly one match.
                // No match or several matches leave the number to serve as the name.
                var contact = _lookupContact.MatchPhoneNumber(info.mRemoteUser, info.mRemoteAor)?.ToList();

                if (contact != null && contact.Count == 1)
                {
                    var c = contact.First();
                    if (c.FullName != null)
                    {
                        messageTnd.Name = c.FullName;
                    }
                    if (c.ContactIdentifier != Guid.Empty)
                    {
                        messageTnd.ContactId = c.ContactIdentifier;
                    }
                }

                messageTnd.Number = info.mRemoteUser;

                if (string.IsNullOrEmpty(messageTnd.Name))
                {
                    messageTnd.Name = messageTnd.Number;
                }

                var msg = new TextMessage();
                msg.RemoteUser = info.mRemoteUser;
                msg.Date = DateTime.Now;
                msg.Text = info.mText;
                msg.Incoming = true;

                // Only one-number conversations of the same profile are candidates, so a group
                // conversation never takes an incoming message. Each stored number is normalised
                // as for sending, then compared with the remote user exactly as received. The
                // first match wins.
                MessageSummary existing = null;
                foreach (MessageSummary item in Settings.MessageSummaries)
                {
                    if (item.MessageNumbersList.Count != 1 || item.Profile != profile)
                        continue;

                    var itemuser = item.MessageNumbersList.First().Number;
                    var itemNumber = _phoneNumberUtils.containsAlpha(itemuser) ? itemuser : _phoneNumberUtils.StripNumber(itemuser);

                    if (itemNumber == info.mRemoteUser)
                    {
                        existing = item;
                        break;
                    }
                }

                if (existing != null)
                {
                    _log.LogInformation("Incoming text append existing message" + info.mText);
                    // The fresh summary made above is dropped, and the message is appended to the
                    // stored conversation.
                    args = existing;
                }
                else
                {
                    _log.LogInformation("Incoming text append new message " + info.mText);
                    args.Profile = profile;
                    args.Name = messageTnd.Name;
                    // The number is added only when the list is an ObservableCollection. Otherwise
                    // the new summary is stored without numbers.
                    if (args.MessageNumbersList is ObservableCollection<TextMessageNumberDetail> observableCollection)
                    {
                        observableCollection.Insert(0, messageTnd);
                    }
                }

                // Grows by one for each incoming message, whether the summary is new or existing.
                // Nothing in this class lowers it.
                args.newMsgCnt++;
                args.Text = msg.Text;
                args.Date = msg.Date;
                args.MessageList.Add(msg);

                Settings.UpdateMessageSummary(args);
                _ea.GetEvent<SaveSettingsEvent>().Publish();
                _ea.GetEvent<IncomingMessageReceived>().Publish(msg);
                // Unlike sending, receiving also raises a toast event carrying the summary.
                _ea.GetEvent<SendIncomingMessageToast>().Publish(args);
                _ea.GetEvent<UpdateMessageSummary>().Publish(args);
            }
            catch (Exception ex)
            {
                _log.LogError("MessageUtility.HandleIncomingMessage error: " + ex.Message);
            }
        }
    }
}
