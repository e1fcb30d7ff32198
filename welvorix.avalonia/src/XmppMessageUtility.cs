/*
 * Connects the XMPP layer to the chat list. It sends direct and group messages, uploads files
 * through a server-provided slot, and turns XMPP events from the Prism event aggregator into
 * TextMessage entries inside MessageSummary chats held by the settings service. Incoming direct,
 * group and archive (MAM) messages follow one pattern: find the summary by JID, group flag and
 * profile, classify the body (declined-file marker, room invite, image, video or file URL), drop
 * duplicates, append, persist through UpdateMessageSummary and publish UI events. Outgoing
 * messages are sent before they are stored, so the server ID becomes the StanzaId that delivery
 * receipts and reactions are later matched against. SendFileAsync and HandleUploadSlot hand the
 * upload slot over through one shared TaskCompletionSource, guarded by a semaphore.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Microsoft.Extensions.Logging;
using Prism.Events;
using welvorix.services.interfaces;
using welvorix.core;

namespace welvorix.avalonia
{
    /// <summary>
    /// Holds no chat list of its own. Every lookup goes through _settingsService.MessageSummaries,
    /// and every change to a summary goes back through UpdateMessageSummary and then to the UI
    /// through aggregator events.
    /// </summary>
    public class XmppMessageUtility : IXmppMessageUtility
    {
        /// <summary>
        /// Injected collaborators. _regControl does the actual XMPP sends and requests, and
        /// _settingsService owns the summaries, profiles and preferences that the handlers below
        /// read and modify.
        /// </summary>
        private readonly ISettingsService _settingsService;
        private readonly IRegistrationControl _regControl;
        private readonly ILookupContact _lookupContact;
        private readonly IEventAggregator _ea;
        private readonly ICallControl _callControl;
        private readonly IAudioService _audioService;
        private readonly ILogger<XmppMessageUtility> _log;

        /// <summary>
        /// Read by every send and receive path to decide whether to play a tone. The checks use ?.
        /// and == true, so a null preference object means silence rather than an exception.
        /// </summary>
        public Preferences UserPreferences { get; set; }

        /// <summary>
        /// Dependencies are stored before any subscription is made, because a handler that fires
        /// once subscribed already needs them.
        /// </summary>
        public XmppMessageUtility(
            ISettingsService settingsService,
            IRegistrationControl regControl,
            ICallControl callControl,
            ILookupContact lookupContact,
            IAudioService audioService,
            IEventAggregator ea,
            ILogger<XmppMessageUtility> log)
        {
            _settingsService = settingsService;
            _regControl = regControl;
            _lookupContact = lookupContact;
            _callControl = callControl;
            _audioService = audioService;
            _ea = ea;
            _log = log;
            // Takes only the first preferences entry. It is null when the settings list is empty
            // or null.
            UserPreferences = settingsService.UserPreferences?.FirstOrDefault();

            // Handlers marked UIThread are marshalled by Prism onto the UI thread. This matters
            // because they modify collections the views are bound to.
            ea.GetEvent<IncomingXmppMessageNotification>()
                .Subscribe(HandleIncomingXmppMessage, ThreadOption.UIThread);

            // Receipts run on a background thread. They only flip the Delivered flag and persist
            // the summary; they publish no UI event.
            ea.GetEvent<XmppDeliveryReceiptEvent>()
                .Subscribe(HandleDeliveryReceipt, ThreadOption.BackgroundThread);

            ea.GetEvent<IncomingGroupMessageEvent>()
                .Subscribe(HandleIncomingGroupMessage, ThreadOption.UIThread);

            ea.GetEvent<XmppMamMessageEvent>()
                .Subscribe(HandleMamMessage, ThreadOption.UIThread);

            ea.GetEvent<XmppMamCompleteEvent>()
                .Subscribe(HandleMamComplete, ThreadOption.UIThread);

            // The upload slot arrives on a pool thread and completes the task that SendFileAsync
            // is awaiting. It does not have to wait for the UI thread to be free.
            ea.GetEvent<XmppUploadSlotEvent>()
                .Subscribe(HandleUploadSlot, ThreadOption.BackgroundThread);

            ea.GetEvent<XmppMessageReactionEvent>()
                .Subscribe(HandleMessageReaction, ThreadOption.UIThread);

            ea.GetEvent<XmppRoomJoinedEvent>()
                .Subscribe(HandleRoomJoined, ThreadOption.UIThread);

            ea.GetEvent<XmppRoomLeftEvent>()
                .Subscribe(HandleRoomLeft, ThreadOption.UIThread);

            ea.GetEvent<XmppRoomInvitationEvent>()
                .Subscribe(HandleRoomInvitation, ThreadOption.UIThread);
        }

        /// <summary>
        /// The summary is passed by ref. The caller's own summary object gets the new message,
        /// preview text and date. If the send throws, nothing is added to it and the error is only
        /// logged.
        /// </summary>
        public void SendMessage(string message, ref MessageSummary summary)
        {
            try
            {
                // The tone plays before the send, so it is heard even when the send then fails.
                if (UserPreferences?.MessageSounds == true)
                {
                    _audioService.PlayMessageSendTone();
                }

                // Delivered starts false. HandleDeliveryReceipt sets it once a receipt carrying
                // the same StanzaId arrives.
                var msg = new TextMessage
                {
                    Text = message,
                    RemoteUser = summary.Jid,
                    Date = DateTime.Now,
                    Incoming = false,
                    Delivered = false
                };

                // Send first so we have the server-assigned message ID
                _regControl.XmppSendMessage2(summary.XmppProfileId, summary.Jid, message, out string serverMsgId);
                // The StanzaId must be set before the message is added and persisted. Receipts and
                // reactions find this message by that ID, and a message stored without it could
                // not be matched.
                msg.StanzaId = serverMsgId;

                // The preview uses the raw text, with no emoji prefix. Only the file and image
                // paths build prefixed previews.
                summary.MessageList.Add(msg);
                summary.Text = msg.Text;
                summary.Date = msg.Date;
                // Persisted first, then published, so listeners reacting to the events see the
                // stored state.
                _settingsService.UpdateMessageSummary(summary);

                // OutgoingMessageReceived carries the single message for the open conversation.
                // UpdateMessageSummary refreshes the chat-list tile.
                _ea.GetEvent<OutgoingMessageReceived>().Publish(msg);
                _ea.GetEvent<UpdateMessageSummary>().Publish(summary);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The caller gets no signal that the send
                // failed.
                _log.LogError("XmppMessageUtility.SendMessage error: " + ex.Message);
            }
        }

        /// <summary>
        /// Handles one direct chat message from the aggregator. It finds or creates the summary,
        /// turns special bodies into display form, then appends, persists and publishes. Messages
        /// with an empty body return early, so body-less stanzas such as receipts or reactions add
        /// nothing.
        /// </summary>
        private void HandleIncomingXmppMessage(XmppMessageInfo info)
        {
            try
            {
                // Returns before the receive tone, so empty stanzas make no sound.
                if (string.IsNullOrEmpty(info.Body))
                    return;

                if (UserPreferences?.MessageSounds == true)
                {
                    _audioService.PlayMessageReceiveTone();
                }

                _log.LogInformation("XMPP incoming: from=" + info.FromJid + ", body=" + info.Body);

                // Summaries are keyed by bare JID. A sender at u@s/phone and one at u@s/desk both
                // map to the u@s chat.
                var bareJid = StripResource(info.FromJid);

                // Find existing XMPP chat for this sender
                MessageSummary? existingSummary = null;
                // A direct match needs three things: the XMPP flag, the same bare JID and the same
                // profile. The same contact seen through two profiles therefore keeps two separate
                // chats.
                foreach (var summary in _settingsService.MessageSummaries)
                {
                    if (summary.IsXmpp && summary.Jid == bareJid && summary.XmppProfileId == info.ProfileId)
                    {
                        existingSummary = summary;
                        break;
                    }
                }

                // The server-assigned stanza ID is preferred over the sender's message ID. The
                // dedup check below compares this chosen value, so a message redelivered with the
                // same ID is recognised.
                var msg = new TextMessage
                {
                    Text = info.Body ?? string.Empty,
                    RemoteUser = bareJid,
                    Date = DateTime.Now,
                    Incoming = true,
                    StanzaId = !string.IsNullOrEmpty(info.ServerStanzaId) ? info.ServerStanzaId : info.MessageId
                };

                // Check if this is a declined file transfer — display as special text
                if (IsFileDeclinedMessage(info.Body, out var declinedFilename))
                {
                    // The body has the form [file-declined:name], parsed by IsFileDeclinedMessage.
                    // It is shown as a notice and tagged FileTransferDeclined instead of showing
                    // the raw marker.
                    msg.Text = $"File transfer declined: {declinedFilename}";
                    msg.Type = MessageType.FileTransferDeclined;
                }
                // Check if this is a room invitation URL (pcr://host/room/join?roomName=...)
                else if (info.Body?.TrimStart().StartsWith("pcr://", StringComparison.OrdinalIgnoreCase) == true)
                {
                    // The room part comes from before /join and the display name from the roomName
                    // parameter. If there is no name, the room JID is shown; if neither can be
                    // read, the text says "a room".
                    var (roomJid, roomDisplayName) = ParseRoomInviteUrl(info.Body.Trim());
                    var displayedName = roomDisplayName ?? roomJid ?? "a room";
                    msg.Text = $"You've been invited to join \"{displayedName}\"";

                    // The invitation event is raised only when a room JID was parsed. The chat
                    // line is still added either way.
                    if (!string.IsNullOrEmpty(roomJid))
                    {
                        // Goes through the aggregator to HandleRoomInvitation, which creates the
                        // room tile unless a group summary for that room already exists.
                        _ea.GetEvent<XmppRoomInvitationEvent>().Publish(new XmppRoomInvitationInfo
                        {
                            ProfileId = info.ProfileId,
                            RoomJid = roomJid,
                            FromJid = bareJid,
                            Reason = $"You're invited to join {displayedName}"
                        });
                    }
                }
                // Check if this is an image URL
                else if (ImageUrlDetector.IsImageUrl(info.Body))
                {
                    // The URL and the caption are taken from the same body. SendFileAsync sends
                    // them as the URL, then a newline, then the caption.
                    var imageUrl = ImageUrlDetector.ExtractUrl(info.Body);
                    var caption = ImageUrlDetector.ExtractCaption(info.Body);

                    // Use local file path if the image was already downloaded (local resend)
                    var localPath = ImageUrlDetector.GetLocalPath(imageUrl);
                    // If a copy of the image is already stored locally, that path serves as both
                    // the image and the thumbnail. Otherwise the remote URL is used and the
                    // thumbnail URL is derived from it.
                    msg.ImageUrl = localPath ?? imageUrl;
                    msg.ThumbnailUrl = localPath ?? ImageUrlDetector.GetThumbnailUrl(msg.ImageUrl);
                    msg.Text = caption ?? string.Empty;
                }
                // Check if this is a video URL
                else if (ImageUrlDetector.IsVideoUrl(info.Body))
                {
                    var videoUrl = ImageUrlDetector.ExtractUrl(info.Body);
                    var caption = ImageUrlDetector.ExtractCaption(info.Body);

                    // Videos are stored as file attachments. The MIME type comes from the file
                    // name taken from the URL, or from the URL itself when no name can be taken.
                    msg.FileUrl = videoUrl;
                    msg.FileName = ImageUrlDetector.GetFileNameFromUrl(videoUrl);
                    msg.ImageMimeType = GetContentType(msg.FileName ?? videoUrl);
                    // Looks for an existing local thumbnail for this URL. No thumbnail is
                    // generated on the receiving side here.
                    msg.ThumbnailUrl = MessageDetailViewModel.GetLocalVideoThumbnail(videoUrl);
                    msg.Text = caption ?? string.Empty;
                }
                // Check if this is a non-image file URL
                else if (ImageUrlDetector.IsFileUrl(info.Body))
                {
                    var fileUrl = ImageUrlDetector.ExtractUrl(info.Body);
                    var caption = ImageUrlDetector.ExtractCaption(info.Body);

                    msg.FileUrl = fileUrl;
                    msg.FileName = ImageUrlDetector.GetFileNameFromUrl(fileUrl);
                    msg.ImageMimeType = GetContentType(msg.FileName ?? fileUrl);
                    msg.Text = caption ?? string.Empty;
                }

                // A chat that already exists is updated in place. Otherwise a new summary is built
                // for the sender.
                if (existingSummary != null)
                {
                    // Deduplicate: skip if this message already exists (e.g. re-delivered by server)
                    if (!string.IsNullOrEmpty(msg.StanzaId) &&
                        existingSummary.MessageList.Any(m => m.StanzaId == msg.StanzaId))
                    {
                        _log.LogInformation($"[XMPP-MSG] DEDUP: skipping msgId={msg.StanzaId}");
                        return;
                    }

                    // Counted only after the dedup check, so a redelivered message does not raise
                    // the unread count.
                    existingSummary.newMsgCnt++;
                    // Preview examples: an image without a caption gives 📷; an image with caption
                    // c gives 📷 c; a video file gives 🎥 followed by the caption; other files give
                    // 📎 followed by the caption; plain text is shown as it is.
                    var previewText = msg.FileUrl != null
                        ? (ImageUrlDetector.IsVideoUrl(msg.FileUrl) ? "🎥 " + (msg.Text ?? msg.FileName) : "📎 " + (msg.Text ?? msg.FileName))
                        : msg.ImageUrl != null
                            ? (string.IsNullOrEmpty(msg.Text) ? "📷" : "📷 " + msg.Text)
                            : (msg.Text ?? string.Empty);
                    existingSummary.Text = previewText;
                    existingSummary.Date = msg.Date;
                    existingSummary.MessageList.Add(msg);
                    // Recomputes the missed-message count after newMsgCnt was raised above.
                    _callControl.UpdateMissedMessageCount();
                    _settingsService.UpdateMessageSummary(existingSummary);
                    // The same three events go out in the new-chat branch: the message for an open
                    // conversation, a toast for the summary, and a refresh of the list tile.
                    _ea.GetEvent<IncomingMessageReceived>().Publish(msg);
                    _ea.GetEvent<SendIncomingMessageToast>().Publish(existingSummary);
                    _ea.GetEvent<UpdateMessageSummary>().Publish(existingSummary);
                }
                else
                {
                    // New chat
                    var displayName = ResolveDisplayName(bareJid);

                    // A new chat starts with one unread message. Its name is the local part of the
                    // bare JID, from ResolveDisplayName.
                    var newSummary = new MessageSummary
                    {
                        IsXmpp = true,
                        XmppProfileId = info.ProfileId,
                        Jid = bareJid,
                        Name = displayName,
                        Text = msg.FileUrl != null ? (ImageUrlDetector.IsVideoUrl(msg.FileUrl) ? "🎥 " + (msg.Text ?? msg.FileName) : "📎 " + (msg.Text ?? msg.FileName)) :
                               (msg.ImageUrl != null
                               ? (string.IsNullOrEmpty(msg.Text) ? "📷" : "📷 " + msg.Text)
                               : msg.Text),
                        Date = msg.Date,
                        newMsgCnt = 1
                    };
                    // The summary is filled in fully before it is handed to UpdateMessageSummary.
                    newSummary.MessageList.Add(msg);

                    // Add a name/number entry so the UI shows contact info
                    var numberDetail = new TextMessageNumberDetail
                    {
                        Name = newSummary.Name,
                        Number = bareJid,
                        sipAddress = bareJid,
                        ProfileId = info.ProfileId
                    };
                    // A single number entry whose number and SIP address are the bare JID, tagged
                    // with the receiving profile.
                    newSummary.MessageNumbersList.Add(numberDetail);

                    // The new-chat branch has no dedup check, because a brand-new summary holds no
                    // earlier messages to compare against.
                    _callControl.UpdateMissedMessageCount();
                    _settingsService.UpdateMessageSummary(newSummary);
                    _ea.GetEvent<IncomingMessageReceived>().Publish(msg);
                    _ea.GetEvent<SendIncomingMessageToast>().Publish(newSummary);
                    _ea.GetEvent<UpdateMessageSummary>().Publish(newSummary);
                }
            }
            catch (Exception ex)
            {
                // The stack trace goes to the console only; the logger gets just the message.
                _log.LogError("HandleIncomingXmppMessage error: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        // ═══════════════════════════════════════════════
        //  Group Chat (MUC) Methods
        // ═══════════════════════════════════════════════

        public void SendGroupMessage(string message, ref MessageSummary summary)
        {
            // Mirrors SendMessage but sends a groupchat message to the room JID in summary.Jid.
            // The same ref rules apply: on failure nothing is added to the caller's summary.
            try
            {
                if (UserPreferences?.MessageSounds == true)
                {
                    _audioService.PlayMessageSendTone();
                }

                // Own group messages use the RemoteUser value "me". HandleMamMessage's group dedup
                // compares sender names against this same value.
                var msg = new TextMessage
                {
                    Text = message,
                    RemoteUser = "me",
                    Date = DateTime.Now,
                    Incoming = false,
                    Delivered = false
                };

                // Send XMPP groupchat message and get server-assigned ID
                _regControl.XmppSendGroupMessage2(summary.XmppProfileId, summary.Jid, message, out string serverMsgId);
                // With the server ID stored here, the room's echo of this message can be matched
                // by the dedup in HandleIncomingGroupMessage.
                msg.StanzaId = serverMsgId;

                summary.MessageList.Add(msg);
                summary.Text = msg.Text;
                summary.Date = msg.Date;
                _settingsService.UpdateMessageSummary(summary);

                _ea.GetEvent<OutgoingMessageReceived>().Publish(msg);
                _ea.GetEvent<UpdateMessageSummary>().Publish(summary);
            }
            catch (Exception ex)
            {
                _log.LogError("XmppMessageUtility.SendGroupMessage error: " + ex.Message);
            }
        }

        /// <summary>
        /// Only forwards the request. The room tile is created by HandleRoomJoined when an
        /// XmppRoomJoinedEvent is published, not here.
        /// </summary>
        public void JoinRoom(int profileId, string roomJid, string nick)
        {
            _regControl.XmppJoinRoom(profileId, roomJid, nick);
        }

        /// <summary>
        /// Only forwards. The "room has been closed" note is added by HandleRoomLeft when an
        /// XmppRoomLeftEvent arrives.
        /// </summary>
        public void LeaveRoom(int profileId, string roomJid)
        {
            _regControl.XmppLeaveRoom(profileId, roomJid);
        }

        /// <summary>
        /// Fire-and-forget. Nothing in this class handles discovery results.
        /// </summary>
        public void DiscoverRooms(int profileId, string server)
        {
            _regControl.XmppDiscoverRooms(profileId, server);
        }

        /// <summary>
        /// Handles one room message. The chat is keyed by room JID and profile, and the sender is
        /// identified only by nickname.
        /// </summary>
        private void HandleIncomingGroupMessage(XmppGroupMessageInfo info)
        {
            try
            {
                // An empty body ends handling before the tone, the logging and any summary lookup.
                if (string.IsNullOrEmpty(info.Body))
                    return;

                if (UserPreferences?.MessageSounds == true)
                {
                    _audioService.PlayMessageReceiveTone();
                }

                _log.LogInformation("XMPP group msg: room=" + info.RoomJid + ", from=" + info.FromNick + ", body=" + info.Body + ", profileId=" + info.ProfileId);

                // Find existing group chat for this room
                MessageSummary? existingSummary = null;
                foreach (var summary in _settingsService.MessageSummaries)
                {
                    if (summary.IsXmpp && summary.IsGroupChat && summary.Jid == info.RoomJid && summary.XmppProfileId == info.ProfileId)
                    {
                        existingSummary = summary;
                        break;
                    }
                }

                Console.WriteLine($"[GROUP-MSG] room={info.RoomJid}, profileId={info.ProfileId}, existingSummary={existingSummary != null} (id={existingSummary?.Id})");

                // Check if the sender is the current user's own echo
                var xmppProfile = _settingsService.XmppProfiles?.FirstOrDefault(p => p.Id == info.ProfileId);
                // This account's nickname is taken to be the local part of its profile JID: for
                // u@s it is u. A profile with no @ uses the whole JID, and an unknown profile
                // gives an empty nick.
                var myNick = xmppProfile != null
                    ? (xmppProfile.Jid.Contains('@') ? xmppProfile.Jid.Substring(0, xmppProfile.Jid.IndexOf('@')) : xmppProfile.Jid)
                    : "";
                // Case-insensitive nick comparison. An empty myNick only matches an empty
                // FromNick.
                bool isOwnMessage = info.FromNick.Equals(myNick, StringComparison.OrdinalIgnoreCase);

                // Skip own messages that have no timestamp (already handled locally by SendGroupMessage)
                if (isOwnMessage && string.IsNullOrEmpty(info.Timestamp))
                    return;

                // Use server timestamp if available, otherwise local time
                var messageDate = DateTime.Now;
                // Server timestamps are converted to local time. If a timestamp is missing or
                // cannot be parsed, the local receive time is used instead.
                if (!string.IsNullOrEmpty(info.Timestamp) && DateTime.TryParse(info.Timestamp, out var serverDate))
                    messageDate = serverDate.ToLocalTime();

                // Own messages that get this far (those with a timestamp) are stored as outgoing,
                // with RemoteUser "me", like the ones SendGroupMessage adds.
                var msg = new TextMessage
                {
                    Text = info.Body,
                    RemoteUser = isOwnMessage ? "me" : info.FromNick,
                    Date = messageDate,
                    Incoming = !isOwnMessage,
                    StanzaId = info.MessageId
                };

                // Check for image URL
                if (ImageUrlDetector.IsImageUrl(info.Body))
                {
                    // Same image handling as for direct chats: a local copy is preferred,
                    // otherwise the remote URL and a thumbnail URL derived from it.
                    var imageUrl = ImageUrlDetector.ExtractUrl(info.Body);
                    var caption = ImageUrlDetector.ExtractCaption(info.Body);
                    var localPath = ImageUrlDetector.GetLocalPath(imageUrl);
                    msg.ImageUrl = localPath ?? imageUrl;
                    msg.ThumbnailUrl = localPath ?? ImageUrlDetector.GetThumbnailUrl(msg.ImageUrl);
                    msg.Text = caption ?? string.Empty;
                }
                // Check for video URL
                else if (ImageUrlDetector.IsVideoUrl(info.Body))
                {
                    var videoUrl = ImageUrlDetector.ExtractUrl(info.Body);
                    var caption = ImageUrlDetector.ExtractCaption(info.Body);
                    
                    msg.FileUrl = videoUrl;
                    msg.FileName = ImageUrlDetector.GetFileNameFromUrl(videoUrl);
                    msg.ImageMimeType = GetContentType(msg.FileName ?? videoUrl);
                    msg.ThumbnailUrl = MessageDetailViewModel.GetLocalVideoThumbnail(videoUrl);
                    msg.Text = caption ?? string.Empty;
                }
                // Check for file URL
                else if (ImageUrlDetector.IsFileUrl(info.Body))
                {
                    var fileUrl = ImageUrlDetector.ExtractUrl(info.Body);
                    var caption = ImageUrlDetector.ExtractCaption(info.Body);
                    
                    msg.FileUrl = fileUrl;
                    msg.FileName = ImageUrlDetector.GetFileNameFromUrl(fileUrl);
                    msg.ImageMimeType = GetContentType(msg.FileName ?? fileUrl);
                    msg.Text = caption ?? string.Empty;
                }

                // Here dedup needs both the same stanza ID and the same text. A reused ID that
                // arrives with a different text is still added.
                if (existingSummary != null)
                {
                    // Deduplicate
                    if (!string.IsNullOrEmpty(info.MessageId) &&
                        existingSummary.MessageList.Any(m => m.StanzaId == info.MessageId && m.Text == msg.Text))
                    {
                        Console.WriteLine($"[GROUP-MSG] DEDUP: skipping msgId={info.MessageId}");
                        return;
                    }

                    // Own messages are added without raising the unread count.
                    if (!isOwnMessage)
                        existingSummary.newMsgCnt++;

                    // Group previews start with the sender's nick. An image gives nick: 📷, and a
                    // plain text gives nick: followed by the original body.
                    var previewText = msg.FileUrl != null
                        ? (ImageUrlDetector.IsVideoUrl(msg.FileUrl) ? $"{info.FromNick}: 🎥 {msg.Text ?? msg.FileName}" : $"{info.FromNick}: 📎 {msg.Text ?? msg.FileName}")
                        : msg.ImageUrl != null
                            ? $"{info.FromNick}: 📷"
                            : $"{info.FromNick}: {info.Body}";
                    existingSummary.Text = previewText;
                    existingSummary.Date = msg.Date;
                    existingSummary.MessageList.Add(msg);
                    Console.WriteLine($"[GROUP-MSG] Added to MessageList, count={existingSummary.MessageList.Count}, msgId={msg.Id}");
                    _callControl.UpdateMissedMessageCount();
                    _settingsService.UpdateMessageSummary(existingSummary);
                    _ea.GetEvent<IncomingMessageReceived>().Publish(msg);
                    Console.WriteLine($"[GROUP-MSG] Published IncomingMessageReceived, text='{msg.Text}'");
                    _ea.GetEvent<SendIncomingMessageToast>().Publish(existingSummary);
                    _ea.GetEvent<UpdateMessageSummary>().Publish(existingSummary);
                }
                else
                {
                    // New group chat — create summary
                    string roomDisplayName = ResolveRoomName(info.RoomJid);

                    // The first preview of a new room chat is always nick: body using the raw
                    // body, even when the message is an image or file.
                    var newSummary = new MessageSummary
                    {
                        IsXmpp = true,
                        IsGroupChat = true,
                        XmppProfileId = info.ProfileId,
                        Jid = info.RoomJid,
                        Name = roomDisplayName,
                        Text = $"{info.FromNick}: {info.Body}",
                        Date = msg.Date,
                        newMsgCnt = 1
                    };
                    newSummary.MessageList.Add(msg);

                    var numberDetail = new TextMessageNumberDetail
                    {
                        Name = roomDisplayName,
                        Number = info.RoomJid,
                        sipAddress = info.RoomJid,
                        ProfileId = info.ProfileId
                    };
                    newSummary.MessageNumbersList.Add(numberDetail);

                    // Same update and publish order as the existing-chat branch, with the chat
                    // starting at one unread message.
                    _callControl.UpdateMissedMessageCount();
                    _settingsService.UpdateMessageSummary(newSummary);
                    _ea.GetEvent<IncomingMessageReceived>().Publish(msg);
                    _ea.GetEvent<SendIncomingMessageToast>().Publish(newSummary);
                    _ea.GetEvent<UpdateMessageSummary>().Publish(newSummary);
                }
            }
            catch (Exception ex)
            {
                _log.LogError("HandleIncomingGroupMessage error: " + ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Merges one archived (MAM) message into an existing chat. It never creates a summary:
        /// history for chats that do not exist is dropped. The message is only appended to
        /// MessageList; no events are published here, and the view refresh comes from
        /// HandleMamComplete.
        /// </summary>
        private void HandleMamMessage(XmppMamMessageInfo info)
        {
            try
            {
                if (string.IsNullOrEmpty(info.Body))
                    return;

                // Both ends are reduced to bare JIDs. For a room message, the from side becomes
                // the room JID, and that is what the group lookup below compares against.
                var bareFromJid = StripResource(info.FromJid);
                var bareToJid = StripResource(info.ToJid);

                // Get user's own JID for this profile
                var xmppProfile = _settingsService.XmppProfiles.FirstOrDefault(p => p.Id == info.ProfileId);
                // Uses XmppProfiles without ?., unlike HandleIncomingGroupMessage.
                var myBareJid = xmppProfile != null ? StripResource(xmppProfile.Jid) : "";

                // First try to find existing group chat summary (match by room JID and profile)
                MessageSummary? existingSummary = null;
                bool incoming;
                string senderNick = "";
                
                // The group lookup runs first. If the sender's bare JID is a known room for this
                // profile, the message is treated as room history.
                foreach (var summary in _settingsService.MessageSummaries)
                {
                    if (summary.IsXmpp && summary.IsGroupChat && summary.Jid == bareFromJid && summary.XmppProfileId == info.ProfileId)
                    {
                        existingSummary = summary;
                        break;
                    }
                }

                if (existingSummary != null)
                {
                    // Group chat MAM - extract sender nick from full JID (room@server/nick)
                    int slashIdx = info.FromJid.IndexOf('/');
                    // For a from JID like room@service/nick the nick is the text after the first
                    // slash. With no slash, the nick is empty.
                    senderNick = slashIdx > 0 ? info.FromJid.Substring(slashIdx + 1) : "";
                    
                    // Determine direction based on nick
                    var myNick = xmppProfile != null 
                        ? (xmppProfile.Jid.Contains('@') ? xmppProfile.Jid.Substring(0, xmppProfile.Jid.IndexOf('@')) : xmppProfile.Jid)
                        : "";
                    
                    // Direction comes from the nick, using the same local-part rule as
                    // HandleIncomingGroupMessage.
                    incoming = !senderNick.Equals(myNick, StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    // Direct message MAM - look for summary by JID
                    incoming = !bareFromJid.Equals(myBareJid, StringComparison.OrdinalIgnoreCase);
                    // An outgoing archived message belongs to the chat named by its To JID; an
                    // incoming one belongs to the chat named by its From JID.
                    var remoteJid = incoming ? bareFromJid : bareToJid;
                    
                    foreach (var summary in _settingsService.MessageSummaries)
                    {
                        if (summary.IsXmpp && !summary.IsGroupChat && summary.Jid == remoteJid && summary.XmppProfileId == info.ProfileId)
                        {
                            existingSummary = summary;
                            break;
                        }
                    }
                }

                // No chat matched, so the archived message is discarded.
                if (existingSummary == null)
                    return;

                // Dedup: skip if message with same StanzaId already exists
                if (!string.IsNullOrEmpty(info.StanzaId) &&
                    existingSummary.MessageList.Any(m => m.StanzaId == info.StanzaId))
                    return;

                // Dedup for group chats: skip if message with same body+sender already exists
                // (the server can reassign different StanzaIds to the same message)
                if (existingSummary.IsGroupChat && !string.IsNullOrEmpty(info.Body) &&
                    existingSummary.MessageList.Any(m => m.Text == info.Body &&
                        m.RemoteUser == (incoming ? senderNick : "me")))
                    return;

                // Without a usable timestamp, the message gets the latest date already in the
                // chat, so it sorts at the end instead of jumping to the present. The 60-second
                // check below compares against this date, so the date has to be settled first.
                DateTime msgDate;
                if (!string.IsNullOrEmpty(info.Timestamp) && DateTime.TryParse(info.Timestamp, out var serverDate))
                    msgDate = serverDate.ToLocalTime();
                else
                    msgDate = existingSummary.MessageList.Count > 0
                        ? existingSummary.MessageList.Max(m => m.Date)
                        : DateTime.Now;

                // Dedup for direct chats: skip if same direction and body exist within 60 seconds
                if (!existingSummary.IsGroupChat && !string.IsNullOrEmpty(info.Body) &&
                    existingSummary.MessageList.Any(m => m.Incoming == incoming && m.Text == info.Body &&
                        Math.Abs((m.Date - msgDate).TotalSeconds) < 60))
                {
                    _log.LogInformation("[XMPP-MAM] DEDUP via transition fallback (body+60s) from=" + info.FromJid);
                    return;
                }

                // Archived messages are stored with Delivered set to true. Own group messages get
                // RemoteUser "me", which the group body-and-sender dedup above relies on.
                var msg = new TextMessage
                {
                    Text = info.Body ?? string.Empty,
                    // For group chats, use sender nick; for direct chats, use bare JID
                    RemoteUser = incoming ? (existingSummary.IsGroupChat ? senderNick : bareFromJid) : "me",
                    Date = msgDate,
                    Incoming = incoming,
                    StanzaId = info.StanzaId,
                    Delivered = true
                };

                // Check if this is a file declined message
                if (IsFileDeclinedMessage(info.Body, out var mamDeclinedFilename))
                {
                    msg.Text = $"File transfer declined: {mamDeclinedFilename}";
                    msg.Type = MessageType.FileTransferDeclined;
                }
                // Detect file/image URLs in MAM
                else if (ImageUrlDetector.IsImageUrl(info.Body))
                {
                    var imageUrl = ImageUrlDetector.ExtractUrl(info.Body);
                    var caption = ImageUrlDetector.ExtractCaption(info.Body);
                    var localPath = ImageUrlDetector.GetLocalPath(imageUrl);
                    msg.ImageUrl = localPath ?? imageUrl;
                    msg.ThumbnailUrl = localPath ?? ImageUrlDetector.GetThumbnailUrl(msg.ImageUrl);
                    msg.Text = caption ?? string.Empty;
                    // Only incoming archived images are tagged MessageType.Image. Outgoing ones
                    // keep the default type.
                    if (incoming)
                        msg.Type = MessageType.Image;
                }
                else if (ImageUrlDetector.IsVideoUrl(info.Body))
                {
                    var videoUrl = ImageUrlDetector.ExtractUrl(info.Body);
                    var caption = ImageUrlDetector.ExtractCaption(info.Body);
                    
                    msg.FileUrl = videoUrl;
                    msg.FileName = ImageUrlDetector.GetFileNameFromUrl(videoUrl);
                    msg.ImageMimeType = GetContentType(msg.FileName ?? videoUrl);
                    msg.ThumbnailUrl = MessageDetailViewModel.GetLocalVideoThumbnail(videoUrl);
                    msg.Text = caption ?? string.Empty;
                }
                else if (ImageUrlDetector.IsFileUrl(info.Body))
                {
                    var fileUrl = ImageUrlDetector.ExtractUrl(info.Body);
                    var caption = ImageUrlDetector.ExtractCaption(info.Body);
                    
                    msg.FileUrl = fileUrl;
                    msg.FileName = ImageUrlDetector.GetFileNameFromUrl(fileUrl);
                    msg.ImageMimeType = GetContentType(msg.FileName ?? fileUrl);
                    msg.Text = caption ?? string.Empty;
                }

                // The message is appended unsorted. Ordering and display are left to the refresh
                // that follows HandleMamComplete.
                existingSummary.MessageList.Add(msg);
            }
            catch (Exception ex)
            {
                _log.LogError("HandleMamMessage error: " + ex.Message);
            }
        }

        /// <summary>
        /// Ends an archive query. The refresh is published whatever the Complete flag says, so
        /// partial pages are shown as well.
        /// </summary>
        private void HandleMamComplete(XmppMamCompleteInfo info)
        {
            // Published with no argument. Whichever view is open reloads from the summaries that
            // HandleMamMessage filled.
            _log.LogInformation($"MAM query complete for profileId={info.ProfileId}, complete={info.Complete}");

            // Refresh the current message detail view so the user sees the newly loaded history
            _ea.GetEvent<RefreshMessagesEvent>().Publish();
        }

        /// <summary>
        /// Completes the pending slot request from SendFileAsync. If no request is pending, or it
        /// already finished or timed out, TrySetResult does nothing and the slot is dropped.
        /// </summary>
        private void HandleUploadSlot(XmppUploadSlotInfo info)
        {
            Console.WriteLine($"[XMPP-UPLOAD] HandleUploadSlot: PutUrl={info.PutUrl}, GetUrl={info.GetUrl}");
            // The null-conditional covers slots that arrive before any upload was ever started.
            _uploadSlotTcs?.TrySetResult(info);
        }

        /// <summary>
        /// There is one pending-slot field for the whole instance. Slot replies carry no request
        /// tag, so only one request may be outstanding at a time.
        /// </summary>
        private TaskCompletionSource<XmppUploadSlotInfo>? _uploadSlotTcs;
        /// <summary>
        /// Allows one slot request at a time. It is held from setting _uploadSlotTcs until the slot
        /// arrives or the wait is cancelled, so a reply cannot complete the wrong upload.
        /// </summary>
        private readonly SemaphoreSlim _uploadSlotLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// A single static client is shared by all instances for the HTTP PUT uploads.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient(new SocketsHttpHandler());

        /// <summary>
        /// Uploads a local file and sends its URL to a contact or room. The steps run in order: ask
        /// the server for a slot, wait up to 30 seconds for HandleUploadSlot, PUT the file, send
        /// the GET URL as a message, then record it locally. Failures become error events for the
        /// UI rather than exceptions.
        /// </summary>
        public async Task SendFileAsync(int profileId, string jid, string filePath, MessageSummary summary, string bodyText = null, CancellationToken cancellationToken = default)
        {
            try
            {
                var fileName = Path.GetFileName(filePath);
                // FileInfo.Length throws when the file is missing. The catch at the end turns that
                // into a "File upload failed" message.
                var fileSize = new FileInfo(filePath).Length;
                var contentType = GetContentType(fileName);

                _log.LogInformation($"[XMPP-UPLOAD] SendFileAsync: profileId={profileId}, jid={jid}, file={fileName}, size={fileSize}, type={contentType}, exists={File.Exists(filePath)}");

                // Request upload slot from server
                await _uploadSlotLock.WaitAsync(cancellationToken);
                XmppUploadSlotInfo slot;
                try
                {
                    // A fresh source is created for each request. A slot that arrives late
                    // completes an old, finished source and is ignored.
                    var slotTcs = new TaskCompletionSource<XmppUploadSlotInfo>();
                    _uploadSlotTcs = slotTcs;
                    // The slot request goes out only after the source is in place, so a fast reply
                    // from the server still finds something to complete.
                    _regControl.XmppRequestUploadSlot(profileId, fileName, fileSize, contentType);
                    _log.LogInformation("[XMPP-UPLOAD] XmppRequestUploadSlot called, waiting for slot...");

                    // Wait for the upload slot (with timeout)
                    using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                    // The linked source fires either on the caller's cancellation or after 30
                    // seconds, whichever comes first.
                    timeoutCts.CancelAfter(TimeSpan.FromSeconds(30));
                    // Cancelling the source makes the await below throw TaskCanceledException.
                    // That is caught as OperationCanceledException and reported as a timeout.
                    timeoutCts.Token.Register(() => slotTcs.TrySetCanceled());
                    // The semaphore is still held here. A second SendFileAsync waits until this
                    // slot arrives or is cancelled.
                    slot = await slotTcs.Task;
                }
                finally
                {
                    // Released in finally, so a timeout does not block later uploads. The PUT
                    // itself runs outside the lock.
                    _uploadSlotLock.Release();
                }

                // An empty PUT URL is taken to mean the server does not support HTTP Upload. The
                // user is told, and nothing is sent.
                if (string.IsNullOrEmpty(slot.PutUrl))
                {
                    _log.LogError("XMPP upload: server returned empty PUT URL — HTTP Upload (XEP-0363) may not be supported");
                    _ea.GetEvent<ShowBasicErrorMessageEvent>().Publish("File upload not supported by this XMPP server");
                    return;
                }

                // Upload file via HTTP PUT with progress tracking
                using var progressContent = new ProgressStreamContent(
                    File.OpenRead(filePath), contentType,
                    (bytesSent, totalBytes) =>
                    {
                        // Progress events carry the contact JID and file name, so the UI can tell
                        // which chat and which file they belong to.
                        _ea.GetEvent<FileUploadProgressEvent>().Publish(new FileUploadProgressInfo
                        {
                            Jid = jid,
                            Filename = fileName,
                            BytesSent = bytesSent,
                            TotalBytes = totalBytes
                        });
                    });

                // Cancellation of this call also covers the PUT. A cancelled PUT lands in the
                // OperationCanceledException catch and is reported there as a slot timeout too.
                var putResponse = await _httpClient.PutAsync(slot.PutUrl, progressContent, cancellationToken);
                // A failed PUT is only logged. No error event is raised and no message is sent.
                if (!putResponse.IsSuccessStatusCode)
                {
                    _log.LogError($"XMPP upload PUT failed: {putResponse.StatusCode}");
                    return;
                }

                // Publish upload complete event
                _ea.GetEvent<FileUploadProgressEvent>().Publish(new FileUploadProgressInfo
                {
                    Jid = jid,
                    Filename = fileName,
                    BytesSent = fileSize,
                    TotalBytes = fileSize,
                    IsComplete = true
                });

                // Upload succeeded — get the public GET URL
                var getUrl = slot.GetUrl;
                _log.LogInformation("XMPP file uploaded: " + getUrl);

                // Send message in bare-URL form only so the remote client
                // can detect the file via ImageUrlDetector regardless of whether
                // we send an image or a general file. XEP-0385 SIMS OOB is
                // optional and redundant when the URL alone is sufficient.
                // If the user typed a caption, append it on a new line.
                var trimmedBody = !string.IsNullOrWhiteSpace(bodyText) ? bodyText.Trim() : null;
                // With caption c the body becomes the URL, a newline, then c; without one it is
                // the bare URL. HandleIncomingXmppMessage splits the URL and caption back out.
                var messageBody = trimmedBody != null ? $"{getUrl}\n{trimmedBody}" : getUrl;
                string serverMsgId;
                // The group flag of the summary decides between a room send and a direct send to
                // the same jid.
                if (summary.IsGroupChat)
                {
                    _regControl.XmppSendGroupMessage2(profileId, jid, messageBody, out serverMsgId);
                }
                else
                {
                    _regControl.XmppSendMessage2(profileId, jid, messageBody, out serverMsgId);
                }

                // Detect image by URL or by content type
                bool isImage = ImageUrlDetector.IsImageUrl(getUrl)
                    || contentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase);
                // RemoteUser is the target jid, including for rooms. The local record is built
                // only after the send, so its StanzaId is the ID the server returned.
                var msg = new TextMessage
                {
                    Text = trimmedBody ?? string.Empty,
                    RemoteUser = jid,
                    Date = DateTime.Now,
                    Incoming = false,
                    Delivered = false,
                    StanzaId = serverMsgId
                };
                // A file counts as an image if its URL looks like one or its content type starts
                // with image/. Images get no file name or size, only the image and thumbnail URLs.
                if (isImage)
                {
                    msg.ImageUrl = getUrl;
                    msg.ThumbnailUrl = ImageUrlDetector.GetThumbnailUrl(getUrl);
                }
                else
                {
                    msg.FileUrl = getUrl;
                    msg.FileName = fileName;
                    msg.FileSize = fileSize;
                    msg.ImageMimeType = contentType;
                    // For video, generate a thumbnail so the chat and media
                    // manager can show a preview like incoming videos.
                    if (contentType.StartsWith("video/", StringComparison.OrdinalIgnoreCase))
                    {
                        // Uses the local file path rather than the URL. An existing thumbnail is
                        // tried first, then the optional generator hook; if both give nothing, the
                        // message has no thumbnail.
                        var videoThumb = MessageDetailViewModel.GetLocalVideoThumbnail(filePath);
                        if (string.IsNullOrEmpty(videoThumb))
                            videoThumb = MessageDetailViewModel.GenerateVideoThumbnail?.Invoke(filePath);
                        if (!string.IsNullOrEmpty(videoThumb))
                        {
                            msg.ThumbnailUrl = videoThumb;
                        }
                    }
                }

                // The summary passed in is updated in place; it is not a ref parameter here.
                summary.MessageList.Add(msg);
                var previewText = isImage
                    ? "📷"
                    : contentType.StartsWith("video/", StringComparison.OrdinalIgnoreCase)
                        ? "🎥 " + fileName
                        : "📎 " + fileName;
                // Example: an image with caption c gives 📷 c. A video with a caption still shows 🎥
                // and the file name, because captions only enter the preview for images.
                summary.Text = trimmedBody != null
                    ? (isImage ? "📷 " + trimmedBody : previewText)
                    : previewText;
                summary.Date = msg.Date;
                // Persisted before the events go out, as in SendMessage.
                _settingsService.UpdateMessageSummary(summary);

                _ea.GetEvent<OutgoingMessageReceived>().Publish(msg);
                _ea.GetEvent<UpdateMessageSummary>().Publish(summary);
            }
            catch (OperationCanceledException)
            {
                // Reached both for the 30-second slot timeout and for any cancellation by the
                // caller.
                _log.LogError("[XMPP-UPLOAD] TIMEOUT waiting for upload slot");
                _ea.GetEvent<ShowBasicErrorMessageEvent>().Publish("File upload failed — XMPP server may not support HTTP Upload (XEP-0363)");
            }
            catch (Exception ex)
            {
                // Any other failure, including a missing file or a network error, is logged with
                // its type and shown to the user.
                _log.LogError($"[XMPP-UPLOAD] EXCEPTION: {ex.GetType().Name}: {ex.Message}\n{ex.StackTrace}");
                _ea.GetEvent<ShowBasicErrorMessageEvent>().Publish("File upload failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Recognises the [file-declined:name] marker. It returns the text between the colon and
        /// the closing bracket, and returns false for null, empty or unbracketed input.
        /// </summary>
        private static bool IsFileDeclinedMessage(string? body, out string filename)
        {
            filename = string.Empty;
            if (string.IsNullOrEmpty(body))
                return false;

            var text = body.Trim();
            // 15 is the length of the prefix [file-declined: and 16 adds the closing bracket. For
            // [file-declined:a.txt] (21 characters), Substring(15, 5) gives a.txt.
            if (text.StartsWith("[file-declined:") && text.EndsWith("]"))
            {
                // Extract filename from [file-declined:<filename>]
                filename = text.Substring(15, text.Length - 16);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Parses a pcr://host/room/join?roomName=... URL to extract the room JID and display name.
        /// Returns (roomJid, displayName) where roomJid is the part before /join, or null if not a valid invite URL.
        /// </summary>
        private static (string? roomJid, string? displayName) ParseRoomInviteUrl(string url)
        {
            // The catch returns (null, null), so a malformed escape in the name makes the whole
            // invite unparseable and the caller falls back to "a room".
            try
            {
                var trimmed = url.Trim();
                if (!trimmed.StartsWith("pcr://", StringComparison.OrdinalIgnoreCase))
                    return (null, null);

                // Strip scheme: pcr://host/room/join?roomName=...
                var rest = trimmed.Substring(6); // "host/room/join?roomName=..."
                string? host = null;
                string? displayName = null;

                // Split at /join to get host/room
                var joinIdx = rest.IndexOf("/join", StringComparison.OrdinalIgnoreCase);
                if (joinIdx >= 0)
                {
                    host = rest.Substring(0, joinIdx);
                    var afterJoin = rest.Substring(joinIdx); // "/join?roomName=..."

                    var nameIdx = afterJoin.IndexOf("roomName=", StringComparison.OrdinalIgnoreCase);
                    if (nameIdx >= 0)
                    {
                        var encodedName = afterJoin.Substring(nameIdx + 9); // strip "roomName="
                        // Everything after roomName= is decoded, including any parameters that
                        // follow it.
                        displayName = Uri.UnescapeDataString(encodedName);
                    }
                }
                else
                {
                    // No /join suffix - maybe just pcr://host/roomname
                    host = rest;
                }

                // Without /join the whole rest of the URL is returned as the room JID, and there
                // is no display name.
                return (host, displayName);
            }
            catch
            {
                // Any exception during parsing is treated as "not an invite" instead of being
                // raised.
                return (null, null);
            }
        }

        /// <summary>
        /// Maps a file extension to a MIME type for uploads and attachments. The comparison ignores
        /// case, so PHOTO.JPG maps to image/jpeg. Unknown extensions, or no extension, give
        /// application/octet-stream.
        /// </summary>
        private static string GetContentType(string fileName)
        {
            var ext = Path.GetExtension(fileName).ToLowerInvariant();
            // SendFileAsync depends on the image/ and video/ prefixes returned here to pick the
            // image path and to create video thumbnails.
            return ext switch
            {
                ".jpg" or ".jpeg" => "image/jpeg",
                ".png" => "image/png",
                ".gif" => "image/gif",
                ".webp" => "image/webp",
                ".pdf" => "application/pdf",
                ".mp4" => "video/mp4",
                ".mov" => "video/quicktime",
                ".avi" => "video/x-msvideo",
                ".mkv" => "video/x-matroska",
                ".webm" => "video/webm",
                ".3gp" => "video/3gpp",
                ".mp3" => "audio/mpeg",
                ".wav" => "audio/wav",
                _ => "application/octet-stream"
            };
        }

        /// <summary>
        /// Marks an outgoing message as delivered. It searches all summaries for the first outgoing
        /// message whose StanzaId equals the receipt's message ID, saves that summary, and stops.
        /// </summary>
        private void HandleDeliveryReceipt(XmppReceiptInfo receipt)
        {
            try
            {
                var bareJid = StripResource(receipt.FromJid);
                foreach (var summary in _settingsService.MessageSummaries)
                {
                    // Summaries without a JID are skipped whole.
                    if (string.IsNullOrEmpty(summary.Jid))
                        continue;

                    // Match by StanzaId AND direction (only mark outgoing messages as delivered)
                    // Note: per XEP-0184, receipt.FromJid is typically the bare JID of the remote
                    // who received the message, not necessarily ours, so we don't verify FromJid here
                    foreach (var msg in summary.MessageList)
                    {
                        // Incoming messages never match, even if one happens to share the ID.
                        // Receipts apply to sent messages only.
                        if (msg.StanzaId == receipt.MessageId && !msg.Incoming)
                        {
                            msg.Delivered = true;
                            _settingsService.UpdateMessageSummary(summary);
                            _log.LogInformation("XMPP delivery receipt: msgId=" + receipt.MessageId + " marked delivered");
                            // Stops at the first match, so at most one message and one summary are
                            // changed for each receipt.
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.LogError("HandleDeliveryReceipt error: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends a reaction and mirrors it locally. Each user has at most one reaction per message
        /// here, and an empty emoji removes the user's reaction without adding a new one.
        /// </summary>
        public void SendReaction(TextMessage message, MessageSummary summary, string emoji)
        {
            try
            {
                // Appends a trace line to emoji_picker.log in the temp folder. Any I/O error is
                // swallowed so tracing never stops the reaction.
                try { System.IO.File.AppendAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "emoji_picker.log"), $"{DateTime.Now:HH:mm:ss.fff} SendReaction entered: msg.StanzaId='{message?.StanzaId}' summary.Jid='{summary?.Jid}' summary.XmppProfileId={summary?.XmppProfileId} emoji={emoji}\n"); } catch { }

                // Without a StanzaId the remote side cannot know which message is meant, so
                // nothing is sent or changed.
                if (string.IsNullOrEmpty(message.StanzaId) || string.IsNullOrEmpty(summary.Jid))
                {
                    try { System.IO.File.AppendAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "emoji_picker.log"), $"{DateTime.Now:HH:mm:ss.fff} ✗ SendReaction skipped: StanzaId empty={string.IsNullOrEmpty(message?.StanzaId)} Jid empty={string.IsNullOrEmpty(summary?.Jid)}\n"); } catch { }
                    return;
                }

                // Sent before the local change, so the local copy is updated even if the remote
                // side ignores the reaction.
                _regControl.XmppSendMessageReaction(summary.XmppProfileId, summary.Jid, message.StanzaId, emoji);

                // Also apply locally so the sender sees their own reaction
                var xmppProfile = _settingsService.XmppProfiles.FirstOrDefault(p => p.Id == summary.XmppProfileId);
                // Own reactions are keyed by bare profile JID, the same key HandleMessageReaction
                // uses for senders. With no profile the key falls back to "me".
                var myJid = xmppProfile != null ? StripResource(xmppProfile.Jid) : "me";

                // Remove own existing reactions
                var existing = message.Reactions.Where(r => r.FromJid == myJid).ToList();
                // Every earlier reaction by this user is removed first. The new emoji replaces
                // them; it is not added next to them.
                foreach (var r in existing)
                    message.Reactions.Remove(r);

                // Add new reaction only if emoji is not empty
                if (!string.IsNullOrEmpty(emoji))
                {
                    // Linked to the local message by its Id. The StanzaId is used only on the
                    // wire.
                    var reaction = new MessageReaction
                    {
                        Emoji = emoji,
                        FromJid = myJid,
                        Date = DateTime.Now,
                        TextMessageId = message.Id
                    };
                    message.Reactions.Add(reaction);
                }

                // Saved, but no UI event is published here.
                _settingsService.UpdateMessageSummary(summary);
                _log.LogInformation("Sent reaction '" + emoji + "' on message " + message.StanzaId);
            }
            catch (Exception ex)
            {
                _log.LogError("SendReaction error: " + ex.Message);
            }
        }

        /// <summary>
        /// Applies a remote reaction update. The sender's reactions on the matched message are
        /// replaced by the emojis in the event, and an empty list clears them.
        /// </summary>
        private void HandleMessageReaction(XmppMessageReactionInfo info)
        {
            try
            {
                try { System.IO.File.AppendAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "emoji_picker.log"), $"{DateTime.Now:HH:mm:ss.fff} HandleMessageReaction entered fromJid={info?.FromJid} messageId={info?.MessageId} emojis={info?.Emojis} summaries={_settingsService.MessageSummaries?.Count ?? 0}\n"); } catch { }
                // Senders are keyed by bare JID, so reactions from two devices of one account
                // replace each other.
                var bareJid = StripResource(info.FromJid);

                foreach (var summary in _settingsService.MessageSummaries)
                {
                    if (string.IsNullOrEmpty(summary.Jid))
                        continue;

                    foreach (var msg in summary.MessageList)
                    {
                        // Matches by StanzaId in every summary, whatever its direction or chat.
                        // The first match wins.
                        if (msg.StanzaId == info.MessageId)
                        {
                            try { System.IO.File.AppendAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "emoji_picker.log"), $"{DateTime.Now:HH:mm:ss.fff} HandleMessageReaction matched summary.Id={summary.Id} msg.Id={msg.Id} → applying emoji={info.Emojis}\n"); } catch { }
                            // Remove previous reactions from this sender on this message
                            var existing = msg.Reactions.Where(r => r.FromJid == bareJid).ToList();
                            // Old reactions are removed first, so each event states the sender's
                            // full current set.
                            foreach (var r in existing)
                                msg.Reactions.Remove(r);

                            // Add new reactions (emojis may be comma-separated for multiple)
                            if (!string.IsNullOrEmpty(info.Emojis))
                            {
                                // A value like a,b gives two reactions; empty pieces are dropped
                                // and each piece is trimmed.
                                foreach (var emoji in info.Emojis.Split(',', StringSplitOptions.RemoveEmptyEntries))
                                {
                                    var reaction = new MessageReaction
                                    {
                                        Emoji = emoji.Trim(),
                                        FromJid = bareJid,
                                        Date = DateTime.Now,
                                        TextMessageId = msg.Id
                                    };
                                    msg.Reactions.Add(reaction);
                                }
                            }

                            // Saved, and the loops end, after the first matching message.
                            _settingsService.UpdateMessageSummary(summary);
                            _log.LogInformation($"Reaction from {bareJid} on message {info.MessageId}: {info.Emojis}");
                            return;
                        }
                    }
                }
                // Reached only when no message carries the ID. The reaction is then dropped, apart
                // from this trace line.
                try { System.IO.File.AppendAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "emoji_picker.log"), $"{DateTime.Now:HH:mm:ss.fff} HandleMessageReaction no match for messageId={info.MessageId}\n"); } catch { }
            }
            catch (Exception ex)
            {
                _log.LogError("HandleMessageReaction error: " + ex.Message);
            }
        }

        /// <summary>
        /// Cuts a full JID at the first slash: u@s/r becomes u@s. A slash at position 0, or no
        /// slash, leaves the string unchanged.
        /// </summary>
        private string StripResource(string jid)
        {
            var idx = jid.IndexOf('/');
            return idx > 0 ? jid.Substring(0, idx) : jid;
        }

        /// <summary>
        /// The chat name is the part before the first @: u@s gives u. With no @, or with @ as the
        /// first character, the whole JID is returned.
        /// </summary>
        private string ResolveDisplayName(string bareJid)
        {
            var idx = bareJid.IndexOf('@');
            return idx > 0 ? bareJid.Substring(0, idx) : bareJid;
        }

        // ---- Room event handlers ----

        /// <summary>
        /// Create a chat summary when a room is joined, so it shows in the chat list.
        /// </summary>
        private void HandleRoomJoined(XmppRoomInfo info)
        {
            // Creates a tile for a joined room unless one exists. The lookup is by group flag and
            // exact, case-sensitive room JID, for any profile.
            try
            {
                Console.WriteLine($"[ROOMS] HandleRoomJoined: {info.RoomJid}, profileId={info.ProfileId}");

                // Check if we already have a summary for this room
                var existing = _settingsService.MessageSummaries?.FirstOrDefault(
                    s => s.IsGroupChat && s.Jid == info.RoomJid);

                // An existing summary, whether from an invitation, an earlier join or a received
                // message, is left untouched.
                if (existing != null)
                {
                    Console.WriteLine($"[ROOMS] Room summary already exists: {existing.Name}");
                    return;
                }

                // Create a new summary for this room
                var roomName = ResolveRoomName(info.RoomJid);
                Console.WriteLine($"[ROOMS] Creating new summary for room: {roomName}");

                // The first entry is a local note rather than a message from the room. It has no
                // StanzaId, so receipts and reactions never match it.
                var systemMs = new TextMessage
                {
                    Text = $"Room \"{roomName}\" created",
                    RemoteUser = info.RoomJid,
                    Date = DateTime.Now,
                    Incoming = false
                };

                // Starts with zero unread messages, because joining was the user's own action.
                var summary = new MessageSummary
                {
                    IsXmpp = true,
                    IsGroupChat = true,
                    XmppProfileId = info.ProfileId,
                    Jid = info.RoomJid,
                    Name = roomName,
                    Text = systemMs.Text,
                    Date = DateTime.Now,
                    newMsgCnt = 0
                };
                summary.MessageList.Add(systemMs);

                var numberDetail = new TextMessageNumberDetail
                {
                    Name = roomName,
                    Number = info.RoomJid,
                    sipAddress = info.RoomJid,
                    ProfileId = info.ProfileId
                };
                summary.MessageNumbersList.Add(numberDetail);

                // No toast and no missed-count update, unlike the message handlers. Only the list
                // tile is refreshed.
                _settingsService.UpdateMessageSummary(summary);

                // Publish to update UI
                _ea.GetEvent<UpdateMessageSummary>().Publish(summary);
                Console.WriteLine($"[ROOMS] Published UpdateMessageSummary for: {roomName}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[ROOMS] HandleRoomJoined ERROR: {ex.Message}");
                _log.LogError("HandleRoomJoined error: " + ex.Message);
            }
        }

        /// <summary>
        /// When a room is left or kicked, show a system message on the existing room summary.
        /// </summary>
        private void HandleRoomLeft(XmppRoomInfo info)
        {
            // Marks a room as closed on its existing tile. The summary is kept, and rooms with no
            // summary are ignored.
            try
            {
                var existing = _settingsService.MessageSummaries?.FirstOrDefault(
                    s => s.IsGroupChat && s.Jid == info.RoomJid);

                if (existing == null)
                    return;

                // A System-type entry with empty RemoteUser. It also becomes the tile's preview
                // text.
                var systemMsg = new TextMessage
                {
                    Text = "This room has been closed",
                    Date = DateTime.Now,
                    Incoming = true,
                    RemoteUser = "",
                    Type = MessageType.System
                };
                existing.MessageList.Add(systemMsg);
                existing.Text = systemMsg.Text;
                existing.Date = DateTime.Now;
                _settingsService.UpdateMessageSummary(existing);
                _ea.GetEvent<UpdateMessageSummary>().Publish(existing);
            }
            catch (Exception ex)
            {
                _log.LogError("HandleRoomLeft error: " + ex.Message);
            }
        }

        /// <summary>
        /// Handle an incoming XEP-0045 mediated invitation by creating a group chat
        /// tile (MessageSummary with IsGroupChat=true) holding a system message that
        /// names the inviter and, if given, the reason. Joining is never automatic.
        /// </summary>
        private void HandleRoomInvitation(XmppRoomInvitationInfo info)
        {
            // Creates an invitation tile with one unread System entry. It is keyed like
            // HandleRoomJoined, but the room JID comparison ignores case.
            try
            {
                Console.WriteLine($"[INVITE-RX] HandleRoomInvitation: room={info.RoomJid}, from={info.FromJid}, profileId={info.ProfileId}");
                if (string.IsNullOrEmpty(info.RoomJid)) return;

                // Skip if a summary for this room already exists (user
                // already joined, or MAM replay re-triggered the event).
                var existingSummary = _settingsService.MessageSummaries?.FirstOrDefault(
                    s => s.IsGroupChat && string.Equals(s.Jid, info.RoomJid, StringComparison.OrdinalIgnoreCase));
                // If a summary exists, a repeated invite or a room already joined does not create
                // a second tile.
                if (existingSummary != null)
                {
                    Console.WriteLine($"[INVITE-RX] summary already exists for {info.RoomJid}; skipping");
                    return;
                }

                var roomName = ResolveRoomName(info.RoomJid);
                // The inviter is shown by the local part of their bare JID: u@s/r is shown as u.
                var inviterNick = info.FromJid;
                var slash = inviterNick.IndexOf('/');
                if (slash > 0) inviterNick = inviterNick.Substring(0, slash);
                var inviterDisplay = inviterNick.Contains('@')
                    ? inviterNick.Substring(0, inviterNick.IndexOf('@'))
                    : inviterNick;
                // The reason, if any, appears only in the chat entry. The tile preview uses the
                // shorter text without it.
                var inviteText = $"{inviterDisplay} invited you to join — tap to accept";
                var messageText = inviteText;
                if (!string.IsNullOrWhiteSpace(info.Reason))
                    messageText += $" ({info.Reason})";

                var systemMs = new TextMessage
                {
                    Text = messageText,
                    RemoteUser = info.RoomJid,
                    Date = DateTime.Now,
                    Incoming = true,
                    Type = MessageType.System
                };

                // One unread message, so the invitation counts toward the tile's unread state. It
                // does not call UpdateMissedMessageCount.
                var summary = new MessageSummary
                {
                    IsXmpp = true,
                    IsGroupChat = true,
                    XmppProfileId = info.ProfileId,
                    Jid = info.RoomJid,
                    Name = roomName,
                    Text = inviteText,
                    Date = DateTime.Now,
                    newMsgCnt = 1
                };
                summary.MessageList.Add(systemMs);

                var numberDetail = new TextMessageNumberDetail
                {
                    Name = roomName,
                    Number = info.RoomJid,
                    sipAddress = info.RoomJid,
                    ProfileId = info.ProfileId
                };
                summary.MessageNumbersList.Add(numberDetail);

                // Persisted and shown without joining. Joining is left to the user acting on the
                // tile.
                _settingsService.UpdateMessageSummary(summary);
                _ea.GetEvent<UpdateMessageSummary>().Publish(summary);
                Console.WriteLine($"[INVITE-RX] persisted invitation summary for {info.RoomJid}");
            }
            catch (Exception ex)
            {
                _log.LogError("HandleRoomInvitation error: " + ex.Message);
            }
        }

        /// <summary>
        /// A room JID with no @, or with @ as the first character, is returned whole as the name.
        /// </summary>
        private string ResolveRoomName(string roomJid)
        {
            // Extract a friendly name from the room JID (e.g. "dev" from "dev@conference.example")
            var idx = roomJid.IndexOf('@');
            return idx > 0 ? roomJid.Substring(0, idx) : roomJid;
        }
    }
}
