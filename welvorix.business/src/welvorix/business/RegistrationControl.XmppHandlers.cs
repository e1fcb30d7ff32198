/*
 * Handles the XMPP side of the registration control. Native callbacks pass UTF-8 string pointers,
 * which are turned into managed strings and then either published as Prism events on _ea or
 * applied to the contact list held by _contactsService. The connection helpers read profiles and
 * message summaries from Settings and call _sipcontrol to rejoin group rooms, to query the message
 * archive for 1:1 history and to register a push node. Roster items arrive one at a time and
 * create or update contacts. The roster-complete callback then subscribes to presence for each
 * stored XMPP contact that is not one of the user's own JIDs, and uses _vcardRequested so that a
 * JID's vCard is requested only once. Most handlers catch and log their own exceptions instead of
 * letting them propagate.
 */
using Avalonia.Threading;
using Microsoft.Extensions.Logging;
using Prism.Events;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace welvorix.business
{
    public partial class RegistrationControl : IRegistrationControl, IConcurrentMessageHandler
    {
        /// <summary>
        /// Joins the room of each group-chat summary that has a room JID, using the given profile
        /// and a nickname taken from that profile. It does nothing when there are no summaries or
        /// no matching profile.
        /// </summary>
        private void AutoRejoinRooms(int xmppProfileId)
        {
            try
            {
                var mgs = Settings.MessageSummaries;
                if (mgs == null) return;

                var profile = Settings.XmppProfiles?.FirstOrDefault(p => p.Id == xmppProfileId);
                if (profile == null) return;

                var nick = !string.IsNullOrEmpty(profile.Jid) && profile.Jid.Contains('@')
                    ? profile.Jid.Substring(0, profile.Jid.IndexOf('@'))
                    : !string.IsNullOrEmpty(profile.AccountName) ? profile.AccountName : "user";

                _nativeLogger.LogInfo($"XMPP: auto-rejoin nick={nick} (jid={profile.Jid})");

                // ToList takes a snapshot, so the join loop runs over a fixed copy of the
                // group-chat summaries.
                foreach (var ms in mgs.Where(m => m.IsGroupChat).ToList())
                {
                    if (!string.IsNullOrEmpty(ms.Jid))
                    {
                        _nativeLogger.LogInfo("XMPP: auto-rejoining room " + ms.Jid + " as " + nick);
                        _sipcontrol.XmppJoinRoom(xmppProfileId, ms.Jid, nick);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.LogError("XMPP auto-rejoin error: " + ex.Message);
            }
        }

        /// <summary>
        /// For each 1:1 XMPP conversation on this profile, asks the server archive for messages
        /// since a starting time; group chats and other profiles are excluded by the filter.
        /// </summary>
        private void SyncMamOnConnect(int xmppProfileId)
        {
            try
            {
                var mgs = Settings.MessageSummaries;
                if (mgs == null) return;

                var oneOnOne = mgs.Where(ms => ms.IsXmpp && ms.XmppProfileId == xmppProfileId && !ms.IsGroupChat).ToList();
                Console.WriteLine($"[XMPP-MAM] Syncing {oneOnOne.Count} 1:1 conversations for profileId={xmppProfileId}");

                foreach (var ms in oneOnOne)
                {
                    if (!string.IsNullOrEmpty(ms.Jid))
                    {
                        // A conversation that already has messages starts from its summary Date
                        // converted to UTC; an empty one starts seven days before now. Both use
                        // invariant culture and a second-precision format ending in 'Z'.
                        // ToUniversalTime treats a Date of unspecified kind as local time.
                        var since = ms.MessageList.Count > 0
                            ? ms.Date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)
                            : DateTime.UtcNow.AddDays(-7).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                        Console.WriteLine($"[XMPP-MAM] Querying MAM: jid={ms.Jid}, since={since}");
                        _sipcontrol.XmppQueryMam(xmppProfileId, ms.Jid, since, false);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.LogError("XMPP MAM sync error: " + (ex.Message));
            }
        }

        /// <summary>
        /// Registers a push node with the server's push service. It returns without doing anything
        /// when there is no device token, no matching profile or no domain.
        /// </summary>
        private void EnableXmppPush(int xmppProfileId)
        {
            try
            {
                var config = Config;
                // On iOS the push service's non-VoIP token comes first, with Config.DeviceToken as
                // the fallback when it is null or empty; other platforms use Config.DeviceToken
                // directly.
                var deviceToken = OperatingSystem.IsIOS()
                    ? _pushservice?.NonVoIPDeviceToken ?? string.Empty
                    : config?.DeviceToken ?? string.Empty;
                if (OperatingSystem.IsIOS() && string.IsNullOrEmpty(deviceToken))
                {
                    deviceToken = config?.DeviceToken ?? string.Empty;
                }

                if (string.IsNullOrEmpty(deviceToken))
                {
                    Console.WriteLine("[XMPP-PUSH] No device token available, skipping push enable");
                    return;
                }

                var profile = Settings.XmppProfiles?.FirstOrDefault(p => p.Id == xmppProfileId);
                if (profile == null)
                {
                    Console.WriteLine($"[XMPP-PUSH] No XMPP profile found for id={xmppProfileId}");
                    return;
                }

                var domain = !string.IsNullOrEmpty(profile.Domain)
                    ? profile.Domain
                    : profile.Jid?.Contains('@') == true
                        ? profile.Jid.Substring(profile.Jid.IndexOf('@') + 1)
                        : string.Empty;

                if (string.IsNullOrEmpty(domain))
                {
                    Console.WriteLine("[XMPP-PUSH] No domain found, skipping push enable");
                    return;
                }

                var pushServer = $"push.{domain}";
                // Anything that is neither Android nor iOS is labelled "desktop".
                var platform = OperatingSystem.IsAndroid() ? "android" : OperatingSystem.IsIOS() ? "ios" : "desktop";
                // When the profile has no JID, the recipient is built as AccountName@domain.
                var recipient = !string.IsNullOrEmpty(profile.Jid) ? profile.Jid : $"{profile.AccountName}@{domain}";
                var node = $"{platform}:{deviceToken}:{recipient}";
                var secret = "xmpp-push-secret";

                // Only up to the first ten characters of the token are logged. Math.Min keeps
                // Substring from throwing when the token is shorter than ten characters.
                Console.WriteLine($"[XMPP-PUSH] Enabling push: server={pushServer}, platform={platform}, token={deviceToken.Substring(0, Math.Min(10, deviceToken.Length))}..., recipient={recipient}");
                _sipcontrol.XmppEnablePush(xmppProfileId, pushServer, node, secret);
                _nativeLogger.LogInfo($"XMPP: enabled push notifications for profileId={xmppProfileId}");
            }
            catch (Exception ex)
            {
                _log.LogError("XMPP push enable error: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs when an XMPP profile disconnects. It drops the profile from
        /// _connectedXmppProfileIds, marks XMPP contacts offline and then tells subscribers about
        /// the disconnect along with its error code.
        /// </summary>
        public void XmppDisconnectedCallback(int xmppProfileId, int errorCode)
        {
            _nativeLogger.LogInfo($"XmppDisconnectedCallback: profileId={xmppProfileId}, errorCode={errorCode}");
            _log.LogInformation($"XMPP disconnected: profileId={xmppProfileId}, errorCode={errorCode}");
            Console.WriteLine($"[XMPP-CONN] DISCONNECTED: profileId={xmppProfileId}, errorCode={errorCode}");
            _connectedXmppProfileIds.Remove(xmppProfileId);

            // Reset presence for XMPP contacts
            try
            {
                var contacts = _contactsService?.Contacts;
                if (contacts != null)
                {
                    foreach (var c in contacts)
                    {
                        // Applies to every contact with an XMPP JID, presence enabled and at least
                        // one presence entry, whichever profile it came from. Only the first entry
                        // is reset.
                        if (!string.IsNullOrEmpty(c.XmppJid) && c.PresenceEnabled && c.PresenceInfoList.Count > 0)
                        {
                            var pi = c.PresenceInfoList.FirstOrDefault();
                            if (pi != null && pi.State != PresenceState.Offline)
                            {
                                pi.State = PresenceState.Offline;
                                pi.StatusText = "";
                                // Assigning the same list back changes no data; it makes the
                                // member's assignment run again after the in-place edits above.
                                c.PresenceInfoList = c.PresenceInfoList;
                                Console.WriteLine($"[XMPP-DISCONNECT] Reset presence to Offline: {c.FullName}");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.LogError("XmppDisconnectedCallback reset presence error: " + ex.Message);
            }

            // Published even if the presence reset failed, because the catch above handles any
            // exception from it.
            _ea.GetEvent<XmppConnectionStateEvent>().Publish(new XmppConnectionInfo
            {
                ProfileId = xmppProfileId,
                Connected = false,
                ErrorCode = errorCode
            });
        }

        /// <summary>
        /// Converts the native strings and sends the message to one of three events, chosen by a
        /// prefix in the body. Bodies with no known prefix are treated as direct messages.
        /// </summary>
        private void XmppIncomingMessageHandler(int xmppProfileId, nint fromJid, nint body, nint messageId, nint threadId, nint serverStanzaId)
        {
            var from = Marshal.PtrToStringUTF8(fromJid);
            var msgBody = Marshal.PtrToStringUTF8(body);
            var msgId = Marshal.PtrToStringUTF8(messageId);
            var thread = Marshal.PtrToStringUTF8(threadId);
            var serverId = Marshal.PtrToStringUTF8(serverStanzaId);
            _nativeLogger.LogInfo($"XMPP incoming message: from={from}, body length={msgBody?.Length ?? 0}, msgId={msgId}, serverId={serverId}");

            // Check for invitation message format: ROOM_INVITE:{roomJid}|{fromNick}|{reason}
            if (msgBody != null && msgBody.StartsWith("ROOM_INVITE:"))
            {
                var inviteData = msgBody.Substring("ROOM_INVITE:".Length);
                var parts = inviteData.Split('|', 3);
                var roomJid = parts.Length > 0 ? parts[0] : "";
                var fromNick = parts.Length > 1 ? parts[1] : "";
                var reason = parts.Length > 2 ? parts[2] : "";
                    
                Console.WriteLine($"[XMPP-MUC] Room invitation received: room={roomJid}, from={fromNick}");
                    
                // FromJid receives the inviter's nickname taken from the body, not the sender JID
                // from the native callback.
                _ea.GetEvent<XmppRoomInvitationEvent>().Publish(new XmppRoomInvitationInfo
                {
                    ProfileId = xmppProfileId,
                    RoomJid = roomJid,
                    FromJid = fromNick,
                    Reason = reason
                });
                return;
            }

            // Group message format: GROUP_MSG:{roomJid}|{fromNick}|{msgId}|{timestamp}|{body}
            if (msgBody != null && msgBody.StartsWith("GROUP_MSG:"))
            {
                var rest = msgBody.Substring("GROUP_MSG:".Length);
                var parts = rest.Split('|', 5);
                var roomJid = parts.Length > 0 ? parts[0] : "";
                var fromNick = parts.Length > 1 ? parts[1] : "";
                var groupMsgId = parts.Length > 2 ? parts[2] : "";
                var tstamp = parts.Length > 3 ? parts[3] : "";
                var bodyText = parts.Length > 4 ? parts[4] : "";

                _nativeLogger.LogInfo($"XMPP group message (routed): room={roomJid}, from={fromNick}, body={bodyText}");
                
                _ea.GetEvent<IncomingGroupMessageEvent>().Publish(new XmppGroupMessageInfo
                {
                    ProfileId = xmppProfileId,
                    RoomJid = roomJid,
                    FromNick = fromNick,
                    Body = bodyText,
                    MessageId = groupMsgId,
                    Timestamp = tstamp
                });
                return;
            }

            // Null native strings are replaced by empty strings, so subscribers never receive null
            // fields. A direct message whose body starts with one of the prefixes above is routed
            // as an invite or group message instead.
            _ea.GetEvent<IncomingXmppMessageNotification>().Publish(new XmppMessageInfo
            {
                ProfileId = xmppProfileId,
                FromJid = from ?? string.Empty,
                Body = msgBody ?? string.Empty,
                MessageId = msgId ?? string.Empty,
                ThreadId = thread ?? string.Empty,
                ServerStanzaId = serverId ?? string.Empty
            });
        }

        /// <summary>
        /// Forwards a delivery receipt for the given message id as an event, with null strings
        /// replaced by empty ones.
        /// </summary>
        private void XmppMessageReceiptHandler(int xmppProfileId, nint fromJid, nint messageId)
        {
            var from = Marshal.PtrToStringUTF8(fromJid);
            var msgId = Marshal.PtrToStringUTF8(messageId);
            _nativeLogger.LogInfo($"XMPP receipt: from={from}, msgId={msgId}");

            _ea.GetEvent<XmppDeliveryReceiptEvent>().Publish(new XmppReceiptInfo
            {
                ProfileId = xmppProfileId,
                FromJid = from ?? string.Empty,
                MessageId = msgId ?? string.Empty
            });
        }

        /// <summary>
        /// Casts the native state number to XmppChatState without a range check. A value outside
        /// the enum is logged and published as its raw number.
        /// </summary>
        private void XmppChatStateHandler(int xmppProfileId, nint fromJid, int state)
        {
            var from = Marshal.PtrToStringUTF8(fromJid);
            _nativeLogger.LogInfo($"XMPP chat state: from={from}, state={(XmppChatState)state}");

            _ea.GetEvent<XmppChatStateChangedEvent>().Publish(new XmppChatStateInfo
            {
                ProfileId = xmppProfileId,
                FromJid = from ?? string.Empty,
                State = (XmppChatState)state
            });
        }

        /// <summary>
        /// Updates the first presence entry of the contact whose XMPP JID matches the sender, saves
        /// the contact and publishes UpdatePresenceStatus. Senders that do not match any contact
        /// are logged and ignored.
        /// </summary>
        private void XmppPresenceHandler(int xmppProfileId, nint fromJid, int show, nint status)
        {
            try
            {
                var from = Marshal.PtrToStringUTF8(fromJid);
                var statusStr = Marshal.PtrToStringUTF8(status);
                Console.WriteLine($"[XMPP-PRESENCE] from={from}, show={show}, status={statusStr}");
                _log.LogInformation($"[XMPP-PRESENCE] from={from}, show={show}, status={statusStr}");

                if (string.IsNullOrEmpty(from)) return;

                // Strip resource part from JID for matching
                var fromBare = from;
                var slashPos = from.IndexOf('/');
                if (slashPos > 0) fromBare = from.Substring(0, slashPos);

                var contacts = _contactsService?.Contacts;
                if (contacts == null) { Console.WriteLine("[XMPP-PRESENCE] contacts null"); _log.LogInformation("[XMPP-PRESENCE] contacts null"); return; }

                PersonModel match = null;
                foreach (var c in contacts)
                {
                    // Case-insensitive linear scan, and the first matching contact wins.
                    if (!string.IsNullOrEmpty(c.XmppJid) && c.XmppJid.Equals(fromBare, StringComparison.OrdinalIgnoreCase))
                    {
                        match = c;
                        break;
                    }
                }

                if (match == null) { Console.WriteLine("[XMPP-PRESENCE] no contact for JID=" + fromBare); _log.LogInformation("[XMPP-PRESENCE] no contact for JID=" + fromBare); return; }

                var state = PresenceState.Online;
                var statusStrLower = (statusStr ?? "").Trim().ToLowerInvariant();
                if (!string.IsNullOrEmpty(statusStrLower))
                {
                    // Non-empty status text takes priority. It is trimmed and lowercased, so " Do
                    // Not Disturb" maps to DoNotDisturb whatever show says. Text that is not
                    // recognised falls back to the show code, so "in a meeting" with show 1 gives
                    // Away.
                    state = statusStrLower switch
                    {
                        "available" => PresenceState.Online,
                        "away" => PresenceState.Away,
                        "busy" => PresenceState.Busy,
                        "on the phone" => PresenceState.OnThePhone,
                        "do not disturb" => PresenceState.DoNotDisturb,
                        "offline" => PresenceState.Offline,
                        "unavailable" => PresenceState.Offline,
                        "idle" => PresenceState.Idle,
                        _ => show switch
                        {
                            0 => PresenceState.Online,
                            1 => PresenceState.Away,
                            2 => PresenceState.Online,
                            3 => PresenceState.DoNotDisturb,
                            4 => PresenceState.Away,
                            5 => PresenceState.Offline,
                            _ => PresenceState.Unknown
                        }
                    };
                }
                else
                {
                    // With no status text the show code decides: 0 and 2 give Online, 1 and 4 give
                    // Away, 3 gives DoNotDisturb, 5 gives Offline, and anything else gives
                    // Unknown.
                    state = show switch
                    {
                        0 => PresenceState.Online,
                        1 => PresenceState.Away,
                        2 => PresenceState.Online,
                        3 => PresenceState.DoNotDisturb,
                        4 => PresenceState.Away,
                        5 => PresenceState.Offline,
                        _ => PresenceState.Unknown
                    };
                }

                // Makes sure there is an entry to update. Only the first entry of the list is ever
                // written.
                if (match.PresenceInfoList.Count == 0)
                    match.PresenceInfoList.Add(new PresenceInfo());

                var pi = match.PresenceInfoList.FirstOrDefault();
                if (pi == null) return;
                pi.Entity = fromBare;
                // StatusText takes the raw native status, so it can be null or have surrounding
                // whitespace, unlike the lowercased copy used for matching.
                pi.StatusText = statusStr;
                pi.State = state;
                match.PresenceInfoList = match.PresenceInfoList;
                // Receiving presence from a contact switches presence on for that contact, so the
                // disconnect handler will later reset it.
                if (!match.PresenceEnabled) {
                    match.PresenceEnabled = true;
                    Console.WriteLine($"[XMPP-PRESENCE] enabled PresenceEnabled for {match.FullName}");
                }
                Console.WriteLine($"[XMPP-PRESENCE] updated {match.FullName}: State={state}, PresenceEnabled={match.PresenceEnabled}"); _log.LogInformation($"[XMPP-PRESENCE] updated {match.FullName}: State={state}, PresenceEnabled={match.PresenceEnabled}");

                // The contact is stored before the event is published, so subscribers see the
                // updated state.
                _contactsService.UpdateContact(match);
                _ea.GetEvent<UpdatePresenceStatus>().Publish(match);
            }
            catch (Exception ex)
            {
                _log.LogError("XmppPresenceHandler error: " + ex.Message);
            }
        }

        /// <summary>
        /// Applies one roster entry. It skips the user's own JIDs, updates a contact that already
        /// has this XMPP JID, or otherwise creates a new contact.
        /// </summary>
        private void XmppRosterItemHandler(int xmppProfileId, nint jid, nint name, nint group, int subscription)
        {
            try
            {
                var jidStr = Marshal.PtrToStringUTF8(jid);
                var nameStr = Marshal.PtrToStringUTF8(name);
                var groupStr = Marshal.PtrToStringUTF8(group);
                Console.WriteLine($"[XMPP-ROSTER] XmppRosterItemHandler: jid={jidStr}, name={nameStr}, group={groupStr}, sub={subscription}");
                _nativeLogger.LogInfo($"XMPP roster item: jid={jidStr}, name={nameStr}, group={groupStr}, sub={subscription}");

                if (string.IsNullOrEmpty(jidStr)) return;

                // The bare form is used only for the own-JID check below; the existing-contact
                // lookup compares the JID exactly as received.
                var bareJid = jidStr.Contains('/') ? jidStr.Substring(0, jidStr.IndexOf('/')) : jidStr;

                // Filter out the user's own JID - don't create a contact for self
                if (Settings.XmppProfiles != null)
                {
                    foreach (var profile in Settings.XmppProfiles)
                    {
                        if (!string.IsNullOrEmpty(profile.Jid))
                        {
                            var profileBareJid = profile.Jid.Contains('/')
                                ? profile.Jid.Substring(0, profile.Jid.IndexOf('/'))
                                : profile.Jid;
                            if (!profileBareJid.Contains('@') && !string.IsNullOrEmpty(profile.Domain))
                            {
                                profileBareJid = profileBareJid + "@" + profile.Domain;
                            }
                            if (bareJid.Equals(profileBareJid, StringComparison.OrdinalIgnoreCase))
                            {
                                _nativeLogger.LogInfo($"[XMPP-ROSTER] Skipping own JID: {jidStr} (profileId={profile.Id})");
                                return;
                            }
                        }
                    }
                }

                var contacts = _contactsService?.Contacts;
                if (contacts == null) return;

                PersonModel existing = null;
                foreach (var c in contacts)
                {
                    if (!string.IsNullOrEmpty(c.XmppJid) && c.XmppJid.Equals(jidStr, StringComparison.OrdinalIgnoreCase))
                    {
                        existing = c;
                        break;
                    }
                }

                if (existing != null)
                {
                    // Update existing
                    bool changed = false;
                    // A roster name that differs from FullName replaces the whole name: it all
                    // goes into FirstName, and LastName is cleared.
                    if (!string.IsNullOrEmpty(nameStr) && nameStr != existing.FullName)
                    {
                        existing.FirstName = nameStr;
                        existing.LastName = string.Empty;
                        changed = true;
                    }
                    if (!existing.PresenceEnabled)
                    {
                        existing.PresenceEnabled = true;
                        changed = true;
                    }
                    if (changed)
                        _contactsService.UpdateContact(existing);

                    // The subscription value is cast and applied whether or not a name or presence
                    // change was saved above.
                    existing.XmppSubscriptionState = (XmppSubscription)subscription;
                }
                else
                {
                    // Create new contact
                    var displayName = !string.IsNullOrEmpty(nameStr) ? nameStr : jidStr;
                    var firstName = displayName;
                    var lastName = string.Empty;

                    // Splits at the first space, so "First Middle Last" gives FirstName "First"
                    // and LastName "Middle Last". A leading space at index 0 causes no split.
                    var spaceIdx = displayName.IndexOf(' ');
                    if (spaceIdx > 0)
                    {
                        firstName = displayName.Substring(0, spaceIdx);
                        lastName = displayName.Substring(spaceIdx + 1);
                    }

                    var newContact = PersonModel.CreatePerson();
                    newContact.FirstName = firstName;
                    newContact.LastName = lastName;
                    newContact.XmppJid = jidStr;
                    newContact.PresenceEnabled = true;
                    // Each created contact gets a fresh Guid as its identifier.
                    newContact.ContactIdentifier = Guid.NewGuid();
                    newContact.XmppSubscriptionState = (XmppSubscription)subscription;

                    Console.WriteLine($"[XMPP-ROSTER] Adding new contact: {displayName} (JID={jidStr})");

                    // ObservableCollection must be modified on UI thread
                    var capturedContacts = contacts;
                    // Both the Add and the UpdateContact call happen later on the UI thread, so
                    // this method returns before the new contact is in the collection.
                    Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                    {
                        capturedContacts.Add(newContact);
                        _contactsService.UpdateContact(newContact);
                        Console.WriteLine($"[XMPP-ROSTER] Contact added and saved successfully");
                    });

                    // This is logged when the work is queued, before the posted add has run.
                    _nativeLogger.LogInfo($"XMPP roster: created contact {displayName} (JID={jidStr})");
                }
            }
            catch (Exception ex)
            {
                _log.LogError("XmppRosterItemHandler error: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs after the whole roster has been received. It refreshes the contact views and then
        /// subscribes to presence for each stored XMPP contact that is not one of the user's own
        /// JIDs.
        /// </summary>
        private void XmppRosterCompleteHandler(int xmppProfileId)
        {
            Console.WriteLine($"[XMPP-ROSTER] Roster complete: profileId={xmppProfileId}");
            _log.LogInformation($"[XMPP-ROSTER] Roster complete: profileId={xmppProfileId}");

            // Refresh UI
            _ea.GetEvent<RefreshContacts>().Publish();

            // Build set of own JIDs to skip
            var ownJids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Builds the own bare JIDs the same way as the roster-item check. The set ignores
            // case, so lookups do too.
            var xmppProfiles = Settings.XmppProfiles;
            if (xmppProfiles != null)
            {
                foreach (var profile in xmppProfiles)
                {
                    if (!string.IsNullOrEmpty(profile.Jid))
                    {
                        var bareJid = profile.Jid.Contains('/')
                            ? profile.Jid.Substring(0, profile.Jid.IndexOf('/'))
                            : profile.Jid;
                        if (!bareJid.Contains('@') && !string.IsNullOrEmpty(profile.Domain))
                        {
                            bareJid = bareJid + "@" + profile.Domain;
                        }
                        ownJids.Add(bareJid);
                    }
                }
            }

            // The list copy is what the loop below iterates. If the collection changes while it is
            // being copied, ToList throws InvalidOperationException and the copy is tried once
            // more. If that also fails, contactsCopy stays null and nothing is subscribed.
            List<PersonModel> contactsCopy = null;
            try
            {
                contactsCopy = _contactsService?.Contacts?.ToList();
            }
            catch (InvalidOperationException)
            {
                try { contactsCopy = _contactsService?.Contacts?.ToList(); } catch { }
            }

            try
            {
                if (contactsCopy != null)
                {
                    foreach (var c in contactsCopy)
                    {
                        // The contact's stored JID is compared as is with the bare own JIDs.
                        if (!string.IsNullOrEmpty(c.XmppJid) && !ownJids.Contains(c.XmppJid))
                        {
                            Console.WriteLine($"[XMPP-ROSTER] Subscribing presence: {c.XmppJid}");
                            _log.LogInformation($"[XMPP-ROSTER] Subscribing presence: {c.XmppJid}");
                            // The presence subscription is sent for every qualifying contact each
                            // time a roster completes.
                            _sipcontrol.XmppSubscribePresence(xmppProfileId, c.XmppJid, true);
                            // TryAdd succeeds only the first time a JID is added, so each JID's
                            // vCard is requested at most once while its key stays in
                            // _vcardRequested.
                            if (_vcardRequested.TryAdd(c.XmppJid, 0))
                            {
                                _sipcontrol.XmppRequestVcard(xmppProfileId, c.XmppJid);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.LogError("XmppRosterCompleteHandler error: " + ex.Message);
            }
        }

        /// <summary>
        /// Handles an incoming subscription request. If the bare JID matches an existing contact,
        /// the request is accepted and answered with a subscription of our own; otherwise it is
        /// passed on as an event.
        /// </summary>
        private void XmppSubscriptionRequestHandler(int xmppProfileId, nint fromJid)
        {
            try
            {
                var from = Marshal.PtrToStringUTF8(fromJid);
                Console.WriteLine($"[XMPP-SUB] Subscription request: profileId={xmppProfileId}, from={from}");
                if (string.IsNullOrEmpty(from)) return;

                // Strip resource part
                var fromBare = from;
                var slashPos = from.IndexOf('/');
                if (slashPos > 0) fromBare = from.Substring(0, slashPos);

                // Auto-accept if JID belongs to an existing contact; otherwise prompt user
                var contacts = _contactsService?.Contacts;
                bool isKnown = false;
                if (contacts != null)
                {
                    foreach (var c in contacts)
                    {
                        if (!string.IsNullOrEmpty(c.XmppJid) && c.XmppJid.Equals(fromBare, StringComparison.OrdinalIgnoreCase))
                        {
                            isKnown = true;
                            break;
                        }
                    }
                }

                // Accepting and subscribing both use the bare JID. The event in the other branch
                // carries the full sender JID, resource included.
                if (isKnown)
                {
                    Console.WriteLine($"[XMPP-SUB] Auto-accepting known contact: {fromBare}");
                    _sipcontrol.XmppRespondSubscription(xmppProfileId, fromBare, true);
                    _sipcontrol.XmppSubscribePresence(xmppProfileId, fromBare, true);
                }
                else
                {
                    _ea.GetEvent<XmppSubscriptionRequestEvent>().Publish(new XmppSubscriptionRequestInfo
                    {
                        ProfileId = xmppProfileId,
                        FromJid = from
                    });
                }
            }
            catch (Exception ex)
            {
                _log.LogError("XmppSubscriptionRequestHandler error: " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a reaction update as an event, keeping the emoji string as it came from the
        /// native side.
        /// </summary>
        private void XmppMessageReactionHandler(int xmppProfileId, nint fromJid, nint messageId, nint emojis)
        {
            try
            {
                var from = Marshal.PtrToStringUTF8(fromJid);
                var msgId = Marshal.PtrToStringUTF8(messageId);
                var emojiStr = Marshal.PtrToStringUTF8(emojis);

                // File log for debugging
                try
                {
                    // Appends one line per reaction to a file in the temp folder. The empty catch
                    // means a failed write cannot stop the event from being published.
                    var debugLog = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "emoji_picker.log");
                    System.IO.File.AppendAllText(debugLog, $"{DateTime.Now:HH:mm:ss.fff} [XmppMessageReactionHandler] profileId={xmppProfileId} fromJid={from} messageId={msgId} emojis={emojiStr}\n");
                }
                catch { }

                // Null native strings become empty strings before publishing.
                _ea.GetEvent<XmppMessageReactionEvent>().Publish(new XmppMessageReactionInfo
                {
                    ProfileId = xmppProfileId,
                    FromJid = from ?? string.Empty,
                    MessageId = msgId ?? string.Empty,
                    Emojis = emojiStr ?? string.Empty
                });
            }
            catch (Exception ex)
            {
                _log.LogError("XmppMessageReactionHandler error: " + ex.Message);
            }
        }
    }
}
