/*
 * Sends outgoing text messages through the registration control and files incoming ones into the
 * stored message summaries. SendMessage calls ConstructMessage once per recipient, records each
 * returned id on a single TextMessage and saves the summary. HandleIncomingMessage, subscribed on
 * the UI thread in the constructor, looks the sender up as a contact, then appends to the matching
 * one-to-one conversation of the same profile or starts a new summary. Both paths update Settings
 * and publish SaveSettingsEvent, and each plays a tone when the first stored preferences enable
 * message sounds; the incoming path also publishes SendIncomingMessageToast.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Windows.ViewModels
{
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
        /// Read once in the constructor from the first stored preferences; both handlers
        /// dereference it, so a null value ends in their catch blocks and is only logged.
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

            // The engine's service thread publishes this; the summaries and their message lists are bound
            // in the Messaging view, so they are changed on the UI thread.
            ea.GetEvent<IncomingMessageNotification>().Subscribe(HandleIncomingMessage, ThreadOption.UIThread);

            UserPreferences = settingsService.UserPreferences.FirstOrDefault();
         }

        public ISettingsService Settings { get { return _settingsService; } }




        /// <summary>
        /// Sends one copy of the text to each number in the summary and keeps each returned message
        /// id as a MessageError entry. A failure is logged.
        /// </summary>
        public void SendMessage(string message, ref MessageSummary summary)
        {

            try
            {
                if (UserPreferences.MessageSounds)
                {
                    _audioService.PlayMessageSendTone();
                }


                var receiveMessage = new TextMessage();
                receiveMessage.Text = message;
                receiveMessage.RemoteUser = "";
                receiveMessage.Date = DateTime.Now;
                receiveMessage.Incoming = true;


                // One send per number: a three-number group makes three SendSimpleMessage calls
                // and adds three MessageError entries, each holding one returned id, to the same
                // TextMessage.
                foreach (var messageNumber in summary.MessageNumbersList)
                {
                    var msgId = ConstructMessage(receiveMessage.Text, messageNumber, summary);
                    var messageError = new MessageError();
                    messageError.MessageId = msgId;
                    receiveMessage.MessageErrors.Add(messageError);
                }


                // These fields change only after every send has returned; if a send throws, the
                // catch logs it and the summary is neither updated in Settings nor saved. The name
                // comes from the first number, so an empty MessageNumbersList makes First throw
                // after MessageList was already appended to.
                summary.Profile = Settings.ActiveProfile().ProfileId;
                summary.MessageList.Add(receiveMessage);
                summary.Text = receiveMessage.Text;
                summary.Name = summary.MessageNumbersList.First().Name;
                summary.Date = receiveMessage.Date;

                Settings.UpdateMessageSummary(summary);
                _ea.GetEvent<SaveSettingsEvent>().Publish();
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "Failed to send message");
            }
        }

        /// <summary>
        /// Sends from the active profile: a number containing letters is used unchanged as the
        /// destination, any other goes through StripNumber first; the returned long is the id
        /// SendMessage stores in MessageError.
        /// </summary>
        public long ConstructMessage(string text, TextMessageNumberDetail tnd, MessageSummary summary)
        {

            var p = Settings.ActiveProfile();

            var extension = tnd.Number;

            string destination;

            if (_phoneNumberUtils.containsAlpha(extension))
            {

                destination = extension;
            }
            else
            {
                destination = _phoneNumberUtils.StripNumber(extension);
            }

           return _regControl.SendSimpleMessage(destination, p.ProfileId, text);
        }

        /// <summary>
        /// Runs in three steps: resolve a display name from contacts, search the existing
        /// summaries, then append or create; the catch logs any failure instead of letting it leave
        /// the UI-thread handler.
        /// </summary>
        public void HandleIncomingMessage(TextMessageNotification note)
        {
            try
            {
                if (UserPreferences.MessageSounds)
                {
                    _audioService.PlayMessageReceiveTone();
                }

                var args = new MessageSummary();
                var info = note._textinfo;
                var profile = note._profile;

                _log.LogInformation("Incoming message " + info.mText);

                var messageTnd = new TextMessageNumberDetail();



                // The contact's name and id are taken only when exactly one contact matches the
                // remote user and address; zero or several matches leave messageTnd without them.
                var contact = _lookupContact.MatchPhoneNumber(info.mRemoteUser, info.mRemoteAor).ToList();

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

                // An empty name is replaced by the remote user text, so the summary has something
                // to display.
                if (messageTnd.Name == "")
                {
                    messageTnd.Name = messageTnd.Number;
                }

                bool foundExisting = false;
                // Only summaries with exactly one number and the same profile are candidates, so a
                // sender who is also in a group conversation gets a one-to-one summary. The first
                // match stops both loops through foundExisting.
                foreach (MessageSummary item in Settings.MessageSummaries)
                {
                    var sameProfile = item.Profile == profile;
                    if (item.MessageNumbersList.Count == 1 && sameProfile)
                    { 
                        foreach (TextMessageNumberDetail tnd in item.MessageNumbersList)
                        {


                            var remoteUser = info.mRemoteUser;

                            var itemuser = tnd.Number;

                            string itemNumber;

                            // The stored number is normalized the same way ConstructMessage
                            // normalizes destinations, while mRemoteUser is compared as received;
                            // a stored number with letters therefore matches only when it equals
                            // mRemoteUser exactly.
                            if (_phoneNumberUtils.containsAlpha(itemuser))
                            {
                                itemNumber = itemuser;
                            }
                            else
                            {
                                itemNumber = _phoneNumberUtils.StripNumber(itemuser);
                            }

                           

                           
                            if (itemNumber == remoteUser)
                            {
                              
                                TextMessage msg = new TextMessage();

                                msg.RemoteUser = info.mRemoteUser;

                                msg.Date = DateTime.Now;

                                msg.Incoming = false;

                                msg.Text = info.mText;
                                // newMsgCnt is incremented once per message added here; nothing in
                                // this class resets it.
                                item.newMsgCnt++;
                             
                                item.Text = msg.Text;
                                item.Date = msg.Date;

                                item.MessageList.Add(msg);

                                
                                // args now refers to the stored summary itself, so the update,
                                // save and toast below act on that same object.
                                args = item;

                              
                                
                                foundExisting = true;
                                break;
                            }
                        
                         
                        }

                        
                    }

                    if (foundExisting)
                    {
                        break;
                    }
                    
                }
                if (foundExisting)
                {
                    _log.LogInformation("Incoming text append existing message" + info.mText);
                    Settings.UpdateMessageSummary(args);
                    _ea.GetEvent<SaveSettingsEvent>().Publish();
                    _ea.GetEvent<SendIncomingMessageToast>().Publish(args);
                    
                }
                // A new summary gets the profile, one message and the sender's detail inserted at
                // index 0 of MessageNumbersList; the insert happens only when that list is an
                // ObservableCollection.
                if (!foundExisting)
                {
                    _log.LogInformation("Incoming text append new message " + info.mText);
                    args.Profile = profile;

                    TextMessage msg = new TextMessage();

                    msg.RemoteUser = info.mRemoteUser;
                    msg.Date = DateTime.Now;
                    msg.Text = info.mText;
                    msg.Incoming = false;

                    args.newMsgCnt++;
               
                    args.Name = messageTnd.Name;
                    args.Text = msg.Text;
                    args.Date = msg.Date;
                    args.MessageList.Add(msg);
                    if (args.MessageNumbersList is ObservableCollection<TextMessageNumberDetail> observableCollection)
                    {
                        observableCollection.Insert(0, messageTnd);
                    };
                    // Saved and announced the same way as in the existing-summary branch; the
                    // toast shows args.Name and args.Text.
                    Settings.UpdateMessageSummary(args);
                    _ea.GetEvent<SaveSettingsEvent>().Publish();
                    _ea.GetEvent<SendIncomingMessageToast>().Publish(args);
                }

            }
            catch (Exception ex)
            {
                _log.LogError(ex, "Failed to handle incoming message");
            }

         }

      }
    }
