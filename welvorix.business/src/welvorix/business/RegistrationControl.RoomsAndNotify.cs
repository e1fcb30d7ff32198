using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using Avalonia.Controls;
using System.Net.Http;
using Prism.Events;
using Avalonia.Threading;
using Prism.Ioc;
using System.Threading.Tasks;

namespace welvorix.business;

public partial class RegistrationControl : IRegistrationControl, welvorix.core.IConcurrentMessageHandler
{
    // XMPP file transfer receipt — forward to UI layer via event
    private void XmppFileOfferHandler(int xmppProfileId, IntPtr fromJid, IntPtr sid, IntPtr filename, long fileSize, IntPtr description)
    {
        try
        {
            string fromJid_str = Marshal.PtrToStringUTF8(fromJid);
            string sid_str = Marshal.PtrToStringUTF8(sid);
            string filename_str = Marshal.PtrToStringUTF8(filename);
            string description_str = Marshal.PtrToStringUTF8(description);

            _ea.GetEvent<XmppFileOfferEvent>().Publish(new XmppFileOfferInfo
            {
                ProfileId = xmppProfileId,
                FromJid = fromJid_str ?? string.Empty,
                Sid = sid_str ?? string.Empty,
                Filename = filename_str ?? string.Empty,
                FileSize = fileSize,
                Description = description_str ?? string.Empty
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppFileOfferHandler error: " + ex.Message);
        }
    }

    // XMPP group: room created (status 201) — forward to UI layer
    private void XmppRoomCreatedHandler(int xmppProfileId, IntPtr roomJid)
    {
        try
        {
            string roomJid_str = Marshal.PtrToStringUTF8(roomJid);
            Console.WriteLine($"[XMPP-MUC] Room created (status 201): {roomJid_str}");

            _ea.GetEvent<XmppRoomCreatedEvent>().Publish(new XmppRoomInfo
            {
                ProfileId = xmppProfileId,
                RoomJid = roomJid_str ?? string.Empty
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppRoomCreatedHandler error: " + ex.Message);
        }
    }

    // XMPP group: received MUC invitation — forward to UI layer
    private void XmppRoomInvitationHandler(int xmppProfileId, IntPtr roomJid, IntPtr fromJid, IntPtr reason)
    {
        try
        {
            string roomJid_str = Marshal.PtrToStringUTF8(roomJid);
            string fromJid_str = Marshal.PtrToStringUTF8(fromJid);
            string reason_str = Marshal.PtrToStringUTF8(reason);
            Console.WriteLine($"[XMPP-MUC] Room invitation: room={roomJid_str}, from={fromJid_str}");

            _ea.GetEvent<XmppRoomInvitationEvent>().Publish(new XmppRoomInvitationInfo
            {
                ProfileId = xmppProfileId,
                RoomJid = roomJid_str ?? string.Empty,
                FromJid = fromJid_str ?? string.Empty,
                Reason = reason_str ?? string.Empty
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppRoomInvitationHandler error: " + ex.Message);
        }
    }

    // XMPP group: received group message — forward to UI layer
    private void XmppGroupMessageHandler(int xmppProfileId, IntPtr roomJid, IntPtr fromNick, IntPtr body, IntPtr messageId, IntPtr timestamp)
    {
        try
        {
            string roomJid_str = Marshal.PtrToStringUTF8(roomJid);
            string fromNick_str = Marshal.PtrToStringUTF8(fromNick);
            string body_str = Marshal.PtrToStringUTF8(body);
            string messageId_str = Marshal.PtrToStringUTF8(messageId);
            string timestamp_str = Marshal.PtrToStringUTF8(timestamp);

            _nativeLogger.LogInfo($"XMPP group message: room={roomJid_str}, from={fromNick_str}, body={body_str}, stamp={timestamp_str}");

            _ea.GetEvent<IncomingGroupMessageEvent>().Publish(new XmppGroupMessageInfo
            {
                ProfileId = xmppProfileId,
                RoomJid = roomJid_str ?? string.Empty,
                FromNick = fromNick_str ?? string.Empty,
                Body = body_str ?? string.Empty,
                MessageId = messageId_str ?? string.Empty,
                Timestamp = timestamp_str ?? string.Empty
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppGroupMessageHandler error: " + ex.Message);
        }
    }

    // XMPP group: we (or someone) entered a room — we're fully joined
    private void XmppRoomJoinedHandler(int xmppProfileId, IntPtr roomJid)
    {
        try
        {
            string roomJid_str = Marshal.PtrToStringUTF8(roomJid);
            _nativeLogger.LogInfo($"XMPP room joined: room={roomJid_str}, profileId={xmppProfileId}");

            _ea.GetEvent<XmppRoomJoinedEvent>().Publish(new XmppRoomInfo
            {
                ProfileId = xmppProfileId,
                RoomJid = roomJid_str ?? string.Empty
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppRoomJoinedHandler error: " + ex.Message);
        }
    }

    // XMPP group: we left a room (unavailable self-presence received)
    private void XmppRoomLeftHandler(int xmppProfileId, IntPtr roomJid)
    {
        try
        {
            string roomJid_str = Marshal.PtrToStringUTF8(roomJid);
            _nativeLogger.LogInfo($"XMPP room left: room={roomJid_str}, profileId={xmppProfileId}");

            _ea.GetEvent<XmppRoomLeftEvent>().Publish(new XmppRoomInfo
            {
                ProfileId = xmppProfileId,
                RoomJid = roomJid_str ?? string.Empty
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppRoomLeftHandler error: " + ex.Message);
        }
    }

    /// <summary>
    /// Updates the per-room occupant and affiliation maps from one presence report, then always
    /// publishes the event, even when the room or nick is missing. Show values 5 and 6 remove the
    /// nick from both maps; any other value adds or overwrites its show and affiliation.
    /// </summary>
    private void XmppRoomOccupantHandler(int xmppProfileId, IntPtr roomJid, IntPtr nick, int show, int affiliation)
    {
        try
        {
            string roomJid_str = Marshal.PtrToStringUTF8(roomJid);
            string nick_str = Marshal.PtrToStringUTF8(nick);

            _nativeLogger.LogInfo($"XMPP room occupant: room={roomJid_str}, nick={nick_str}, show={show}, affiliation={affiliation}");

            // An empty room or nick would make a useless map key, so tracking is skipped, but the
            // event still goes out with empty strings in place of nulls.
            if (!string.IsNullOrEmpty(roomJid_str) && !string.IsNullOrEmpty(nick_str))
            {
                // show=6 is SHOW_OFFLINE (we repurpose it as "occupant left")
                if (show == 5 || show == 6) // SHOW_UNAVAILABLE(5) or SHOW_OFFLINE(6)
                {
                    // A leave for a room or nick that was never tracked is a no-op. The room entry
                    // stays even after its last occupant leaves.
                    if (_roomOccupants.TryGetValue(roomJid_str, out var occupants))
                        occupants.Remove(nick_str);
                    // Remove affiliation tracking too
                    if (_roomAffiliations.TryGetValue(roomJid_str, out var affs))
                        affs.Remove(nick_str);
                }
                else
                {
                    // Both inner maps ignore case, so "Alice" and "alice" count as one occupant. A
                    // repeated report for the same nick overwrites it, so it never duplicates.
                    if (!_roomOccupants.ContainsKey(roomJid_str))
                        _roomOccupants[roomJid_str] = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                    _roomOccupants[roomJid_str][nick_str] = show;

                    // Track affiliation per nickname (independent of show)
                    if (!_roomAffiliations.ContainsKey(roomJid_str))
                        _roomAffiliations[roomJid_str] = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                    _roomAffiliations[roomJid_str][nick_str] = affiliation;
                }
            }

            _ea.GetEvent<XmppRoomOccupantEvent>().Publish(new XmppRoomOccupantInfo
            {
                ProfileId = xmppProfileId,
                RoomJid = roomJid_str ?? string.Empty,
                Nick = nick_str ?? string.Empty,
                Show = show,
                Affiliation = affiliation
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppRoomOccupantHandler error: " + ex.Message);
        }
    }

    // XMPP group: room discovered via server disco#items
    private void XmppRoomDiscoveredHandler(int xmppProfileId, IntPtr roomJid, IntPtr roomName)
    {
        try
        {
            string roomJid_str = Marshal.PtrToStringUTF8(roomJid);
            string roomName_str = Marshal.PtrToStringUTF8(roomName);

            _nativeLogger.LogInfo($"XMPP room discovered: room={roomJid_str}, name={roomName_str}");

            _ea.GetEvent<XmppRoomDiscoveredEvent>().Publish(new XmppRoomDiscoveryInfo
            {
                ProfileId = xmppProfileId,
                RoomJid = roomJid_str ?? string.Empty,
                RoomName = roomName_str ?? string.Empty
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppRoomDiscoveredHandler error: " + ex.Message);
        }
    }

    // XMPP chat marker (XEP-0333): displayed/received — forward to UI layer
    private void XmppChatMarkerHandler(int xmppProfileId, IntPtr fromJid, IntPtr messageId, int markerType)
    {
        try
        {
            string fromJid_str = Marshal.PtrToStringUTF8(fromJid);
            string messageId_str = Marshal.PtrToStringUTF8(messageId);

            _nativeLogger.LogInfo($"XMPP chat marker: from={fromJid_str}, msgId={messageId_str}, type={markerType}");

            _ea.GetEvent<XmppChatMarkerEvent>().Publish(new XmppChatMarkerInfo
            {
                ProfileId = xmppProfileId,
                FromJid = fromJid_str ?? string.Empty,
                MessageId = messageId_str ?? string.Empty,
                MarkerType = markerType
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppChatMarkerHandler error: " + ex.Message);
        }
    }

    // XMPP MAM (XEP-0313): archived message received — forward to UI layer
    private void XmppMamMessageHandler(int xmppProfileId, IntPtr fromJid, IntPtr toJid, IntPtr body, IntPtr stanzaId, IntPtr timestamp)
    {
        try
        {
            string fromJid_str = Marshal.PtrToStringUTF8(fromJid);
            string toJid_str = Marshal.PtrToStringUTF8(toJid);
            string body_str = Marshal.PtrToStringUTF8(body);
            string stanzaId_str = Marshal.PtrToStringUTF8(stanzaId);
            string timestamp_str = Marshal.PtrToStringUTF8(timestamp);

            _nativeLogger.LogInfo($"XMPP MAM message: from={fromJid_str}, to={toJid_str}, stanzaId={stanzaId_str}");

            _ea.GetEvent<XmppMamMessageEvent>().Publish(new XmppMamMessageInfo
            {
                ProfileId = xmppProfileId,
                FromJid = fromJid_str ?? string.Empty,
                ToJid = toJid_str ?? string.Empty,
                Body = body_str ?? string.Empty,
                StanzaId = stanzaId_str ?? string.Empty,
                Timestamp = timestamp_str ?? string.Empty
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppMamMessageHandler error: " + ex.Message);
        }
    }

    // XMPP MAM (XEP-0313): query completed — forward to UI layer
    private void XmppMamCompleteHandler(int xmppProfileId, int complete)
    {
        try
        {
            _nativeLogger.LogInfo($"XMPP MAM complete: profileId={xmppProfileId}, complete={complete}");

            _ea.GetEvent<XmppMamCompleteEvent>().Publish(new XmppMamCompleteInfo
            {
                ProfileId = xmppProfileId,
                Complete = complete != 0
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppMamCompleteHandler error: " + ex.Message);
        }
    }

    // XMPP HTTP upload (XEP-0363): slot response — forward to UI layer
    private void XmppUploadSlotHandler(int xmppProfileId, IntPtr putUrl, IntPtr getUrl)
    {
        try
        {
            string putUrl_str = Marshal.PtrToStringUTF8(putUrl);
            string getUrl_str = Marshal.PtrToStringUTF8(getUrl);

            _nativeLogger.LogInfo($"XMPP upload slot: put={putUrl_str}, get={getUrl_str}");

            _ea.GetEvent<XmppUploadSlotEvent>().Publish(new XmppUploadSlotInfo
            {
                ProfileId = xmppProfileId,
                PutUrl = putUrl_str ?? string.Empty,
                GetUrl = getUrl_str ?? string.Empty
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppUploadSlotHandler error: " + ex.Message);
        }
    }

    // XMPP vCard (XEP-0054): vCard response — forward to UI layer
    private void XmppVcardHandler(int xmppProfileId, IntPtr jid, IntPtr photoBase64, IntPtr fullName)
    {
        try
        {
            string jid_str = Marshal.PtrToStringUTF8(jid);
            string photoBase64_str = Marshal.PtrToStringUTF8(photoBase64);
            string fullName_str = Marshal.PtrToStringUTF8(fullName);

            _nativeLogger.LogInfo($"XMPP vCard: jid={jid_str}, hasPhoto={!string.IsNullOrEmpty(photoBase64_str)}, name={fullName_str}");

            _ea.GetEvent<XmppVcardEvent>().Publish(new XmppVcardInfo
            {
                ProfileId = xmppProfileId,
                Jid = jid_str ?? string.Empty,
                PhotoBase64 = photoBase64_str ?? string.Empty,
                FullName = fullName_str ?? string.Empty
            });
        }
        catch (Exception ex)
        {
            _log.LogError("XmppVcardHandler error: " + ex.Message);
        }
    }

    public string PreviousIP()
    {
        return mPreviousIP;
    }

    public void SetIPAddress(string ip)
    {
        // The first call, while the current IP is still empty, sets the previous IP to the new IP
        // as well. After that, the previous IP is always the value that was replaced. For example,
        // calls with A and then B leave previous=A and current=B.
        if (mCurrentIP.Equals(""))
        {
            mPreviousIP = ip;
        }
        else
        {
            mPreviousIP = mCurrentIP;
        }
        mCurrentIP = ip;
    }


    /// <summary>
    /// Maps a dialog-state notification onto the busy lamp of every contact whose number matches
    /// the entity's SIP user. Unknown states and a null state both count as Idle.
    /// </summary>
    public void IncomingBLFNotify(IntPtr state, IntPtr entity, IntPtr remote, IntPtr local, IntPtr domain, IntPtr from)
    {
        var state_str = Marshal.PtrToStringUTF8(state);
        var remote_str = Marshal.PtrToStringUTF8(remote);
        var entity_str = Marshal.PtrToStringUTF8(entity);
        var local_str = Marshal.PtrToStringUTF8(local);
        var domain_str = Marshal.PtrToStringUTF8(domain);
        var from_str = Marshal.PtrToStringUTF8(from);

        Console.WriteLine($"[BLF] IncomingBLFNotify: state={state_str} entity={entity_str} from={from_str}");

        // Extract SIP user from entity URI. Entity can be in hostport form
        // (FreeSWITCH), in domain form, or a bare number.
        string? sipUser = entity_str ?? from_str ?? "";
        // The prefix check ignores case, so "SIP:" and "sip:" are both stripped. For example,
        // "sip:1001@pbx:5060" becomes "1001@pbx:5060".
        if (sipUser.StartsWith("sip:", StringComparison.OrdinalIgnoreCase))
            sipUser = sipUser.Substring(4);
        // The index must be greater than 0, so a string that starts with '@' is kept whole. A bare
        // "1001" has no '@' and passes through unchanged.
        var atIndex = sipUser.IndexOf('@');
        if (atIndex > 0)
            sipUser = sipUser.Substring(0, atIndex);

        Console.WriteLine($"[BLF] Looking up contact by number: '{sipUser}'");

        // Use MatchPhoneNumber with the SIP user
        List<PersonModel>? peopleItems = null;
        // ToList takes a snapshot of the match results. A second failure is swallowed, which
        // leaves peopleItems null and skips the update.
        try
        {
            peopleItems = _lookupContact.MatchPhoneNumber(sipUser, entity_str ?? "")?.ToList();
        }
        catch (System.InvalidOperationException)
        {
            // Defensive: collection may be modified if concurrent query,
            // retry once with ToList() to snapshot
            try
            {
                peopleItems = _lookupContact.MatchPhoneNumber(sipUser, entity_str ?? "")?.ToList();
            }
            catch { }
        }

        Console.WriteLine($"[BLF] MatchPhoneNumber result: {peopleItems?.Count ?? 0} matches");
        if (peopleItems != null && peopleItems.Count >= 1)
        {
            // "early" and "trying" both show as ringing. Any state not listed falls through to
            // Idle.
            BLFState blfState = state_str switch
            {
                "early" or "trying" => BLFState.Ringing,
                "confirmed"         => BLFState.Talking,
                "terminated" or "offcall" => BLFState.Idle,
                "error"             => BLFState.Error,
                _                   => BLFState.Idle,
            };

            // Only the first BLFInfo of each contact is written. Any further entries are left as
            // they are.
            foreach (var person in peopleItems)
            {
                // Ensure at least one BLFInfo exists
                if (person.BusyLampInfo.Count == 0)
                    person.BusyLampInfo.Add(new BLFInfo());

                var info = person.BusyLampInfo.First();
                info.State = blfState;
                info.Entity = entity_str;
                info.Remote = remote_str;
                info.Local = local_str;
                info.Domain = domain_str;
                info.From = from_str;

                // Trigger PropertyChanged so UI updates
                person.BusyLampInfo = new System.Collections.ObjectModel.ObservableCollection<BLFInfo>(person.BusyLampInfo);

                // Save to database so it persists
                _contactsService.UpdateContact(person);

                // The event is published once per matched contact. Two contacts sharing a number
                // produce two events.
                _ea.GetEvent<UpdateBLFStatus>().Publish(person);
            }
            Console.WriteLine($"[BLF] Updated {peopleItems.Count} contacts for {sipUser} state={blfState}");
        }
    }

    /// <summary>
    /// A push-woken connection is now up, so the pending wake state is cleared before looking for
    /// calls. Each call with a first entry that has a call id gets a target refresh, so the waiting
    /// outgoing call can go ahead with its INVITE.
    /// </summary>
    public void PushConnectSuccess()
    {
        Console.WriteLine("PushConnectSuccess callback fired");
        _pushWakeCallId = null;
        _pushWakePushIp = null;
        _pushWakeMode = false;
        IContainerProvider? container = null;
        if (ContainerLocator.IsInitialized)
            container = ContainerLocator.Container;
        // Without a container there is no call control to resolve. The wake state has already been
        // cleared by this point.
        if (container == null) return;
        var callControl = container!.Resolve<ICallControl>();

        // Find our outgoing push call that was waiting for network (TARGET → send TargetRefreshEvent)
        if (callControl.CallDisplayList.Count > 0)
        {
            foreach (var callItem in callControl.CallDisplayList)
            {
                if (callItem.CallList.Count == 0) continue;
                var callDisplayInfo = callItem.CallList.First();
                if (callDisplayInfo.callId.Count == 0) continue;

                // This is our outgoing push call — mobile is locked in, tell it to proceed with the INVITE
                var targetRefresh = new TargetRefreshEvent(callDisplayInfo.callId.First());
                Service.SendCallEvent(targetRefresh);
            }
        }
    }

    /// <summary>
    /// The push connect failed. This sends at most one connect attempt per 2 second window, guarded
    /// by sentConnect. Existing calls are retried after 3.5 s. With no calls but a pending wake id,
    /// the wake connect is retried after 2 s.
    /// </summary>
    public void PushConnectFailure()
    {
        Console.WriteLine("PushConnectFailure callback fired");
        _pushWakeMode = false;
        IContainerProvider? container = null;
        if (ContainerLocator.IsInitialized)
            container = ContainerLocator.Container;
        if (container == null)
        {
            Console.WriteLine("PushConnectFailure: container not initialized, skipping");
            return;
        }
        var callControl = container!.Resolve<ICallControl>();

        // sentConnect is set here and cleared by a delayed task below, so repeated failures within
        // about 2 s do not send duplicate connect messages.
        if (!sentConnect)
        {
            // Only send one connect message.
            sentConnect = true;

            // If we have a call list, this is callback is for an outbound call
            // that is a silent push kick-off.  We should send a connect message.
            if (callControl.CallDisplayList.Count > 0)
            {
                foreach (var callItem in callControl.CallDisplayList)
                {
                    if (callItem.CallList.Count == 0) continue;
                    var callDisplayInfo = callItem.CallList.First();
                    if (callDisplayInfo.callId.Count == 0) continue;

                    // Find the original profile ID
                    var origProfId = callDisplayInfo.callId.First();

                    // Offload to a task to prevent blocking on connect message, and
                    // cause a delay before then establishing the call.
                    Task.Run(async () =>
                    {
                    // The call list is read again inside the task, so the entry used is whatever
                    // is first when the task runs, not when the loop ran.
                    var first = callItem.CallList.FirstOrDefault();
                    if (first?.pushCall ?? false)
                    {
                        string puship;
                        // If no push IP is recorded for this call tag, puship stays null and is
                        // passed on as null.
                        PushIPList.TryGetValue(first.callIdTag, out puship);

                        // Since we're sending a bogus push response in this critical path,
                        // this actually adds 2.5 seconds to the PATH timer.  We should allow
                        // the INVITE to send properly after the push event starts the SIP stack go up,
                        // but before 403 Request Failure arrives because the push condition has
                        // already been handled (with an earlier PATH event arriving).
                        // 
                        // Some devices take 2000ms to register through the push event notification, and see
                        // the outbound call (if did so naturally and not from push event processing).
                        // Therefore 3500ms seems to be a proper delay in this racing path testing.
                        await Task.Delay(TimeSpan.FromSeconds(3.5));
                        // Only entries marked as push calls are reconnected. Other calls in the
                        // list get no message from this path.
                        SendPushConnectMessage(first.pushOrigProfId, first.callIdTag, puship, null);
                    }
                    });
                }
            }
            else if (_pushWakeCallId != null)
            {
                // SIP not ready yet (removed pjsua_destroy/init at startup).
                // Retry after a delay to let the SIP stack become available.
                var wakeProfId = _pushWakeProfId;
                // The wake fields are copied into locals now, so a later reset by
                // PushConnectSuccess does not null them out before the retry runs.
                var wakeCallId = _pushWakeCallId;
                var wakePushIp = _pushWakePushIp;
                Task.Run(async () =>
                {
                    Console.WriteLine("PushConnectFailure: retrying initial push connect in 2s");
                    await Task.Delay(TimeSpan.FromSeconds(2));
                    SendPushConnectMessage(wakeProfId, wakeCallId, wakePushIp, null);
                });
            }

            // Reset the dialog-in-place flag
            Task.Run(async () =>
            {
                // This reopens the guard 2 s later whichever branch ran, including when neither
                // branch sent anything.
                await Task.Delay(TimeSpan.FromSeconds(2));
                sentConnect = false;
            });
        }
    }

    /// <summary>
    /// Marks a contact's busy lamp as errored with the status code as text. It acts only when
    /// exactly one contact matches. As on the notify path, the contact is saved and the change
    /// published.
    /// </summary>
    public void IncomingBLFError(IntPtr user, int statusCode)
    {
        var user_str = Marshal.PtrToStringUTF8(user);

        var peopleItems = _lookupContact.MatchPhoneNumber(user_str, "")?.ToList();
        if (peopleItems != null && peopleItems.Count == 1)
        {
            var person = peopleItems.First();
            if (person.BusyLampInfo.Count == 0)
                person.BusyLampInfo.Add(new BLFInfo());
            person.BusyLampInfo.First().State = BLFState.Error;
            person.BusyLampInfo.First().Entity = user_str;
            person.BusyLampInfo.First().Error = string.Format("{0}", statusCode);
            _contactsService.UpdateContact(person);
            _ea.GetEvent<UpdateBLFStatus>().Publish(person);
        }
    }

    /// <summary>
    /// Turns a presence notification into one PresenceState for each matching contact that has
    /// presence enabled. The note wins first, then the activity, then the open or closed status.
    /// </summary>
    public void IncomingPresenceNotify(IntPtr entityPtr, IntPtr statusPtr,
                                         IntPtr notePtr, IntPtr activityPtr)
    {
        try
        {
            var entity = Marshal.PtrToStringUTF8(entityPtr);
            var status = Marshal.PtrToStringUTF8(statusPtr);      // "open" or "closed"
            var note = Marshal.PtrToStringUTF8(notePtr);           // presence note text
            var activity = Marshal.PtrToStringUTF8(activityPtr);    // PIDF status element

            Console.WriteLine($"[Presence] NOTIFY received: entity={entity} status={status} activity={activity} note={note}");
            PresenceLog($"[Presence] NOTIFY received: entity={entity} status={status} activity={activity} note={note}");

            // Extract SIP username from entity URI:
            // entity can be "sip:username@domain" or just "username"
            string sipUser = entity;
            // A null entity throws at this point. The outer catch only logs it, so nothing gets
            // updated.
            if (sipUser.StartsWith("sip:", StringComparison.OrdinalIgnoreCase))
                sipUser = sipUser.Substring(4);
            var atIndex = sipUser.IndexOf('@');
            if (atIndex > 0)
                sipUser = sipUser.Substring(0, atIndex);

            // Match the contact by the phone number + entity
            var peopleItems = _lookupContact.MatchPhoneNumber(sipUser, entity)?.ToList();

            PresenceLog($"[Presence] Contact match for '{sipUser}': {peopleItems?.Count ?? 0} matches");
            if (peopleItems != null && peopleItems.Count >= 1)
            {
                // A null activity falls to the status check. An "open" status with no known
                // activity or note defaults to Available, and anything other than "open" maps to
                // Offline.
                var activityLower = activity?.ToLowerInvariant()?.Trim();
                var noteLower = note?.ToLowerInvariant()?.Trim();

                // note-first resolution for known words
                PresenceState presenceState;
                // The note is trimmed and lowercased first, so " DND " maps to Dnd before the
                // activity is looked at.
                if (noteLower == "do not disturb" || noteLower == "dnd") presenceState = PresenceState.DoNotDisturb;
                else if (noteLower == "on the phone" || noteLower == "on-the-phone") presenceState = PresenceState.OnThePhone;
                else if (noteLower == "offline" || noteLower == "unregistered") presenceState = PresenceState.Offline;
                else
                {
                    // rpid activity takes priority over status if it's set to a known value
                    presenceState = activityLower switch
                    {
                        "available" => PresenceState.Online,
                        "busy" => PresenceState.Busy,
                        "away" => PresenceState.Away,
                        "on-the-phone" => PresenceState.OnThePhone,
                        "dnd" => PresenceState.DoNotDisturb,
                        "idle" => PresenceState.Idle,
                        "offline" => PresenceState.Offline,
                        _ => status == "open" ? (noteLower switch
                        {
                            "available" => PresenceState.Online,
                            "busy" => PresenceState.Busy,
                            "away" => PresenceState.Away,
                            "idle" => PresenceState.Idle,
                            _ => PresenceState.Online,
                        }) : PresenceState.Offline
                    };
                }

                // Contacts with presence turned off are skipped. A match that contains only such
                // contacts changes nothing.
                foreach (var person in peopleItems)
                {
                    // Only update contacts that have presence enabled
                    if (!person.PresenceEnabled) { PresenceLog($"[Presence] Skipping non-buddy match: {person.FullName}"); continue; }

                    // Ensure at least one PresenceInfo exists
                    if (person.PresenceInfoList.Count == 0)
                        person.PresenceInfoList.Add(new PresenceInfo());

                    // Only the first PresenceInfo is updated. It cannot be null here because an
                    // empty list was filled just above.
                    var info = person.PresenceInfoList.FirstOrDefault();
                    if (info != null)
                    {
                        info.Entity = entity;
                        info.StatusText = note;
                        info.State = presenceState;

                        // Trigger PropertyChanged so UI updates
                        person.PresenceInfoList = person.PresenceInfoList;

                        PresenceLog($"[Presence] Updated {person.FullName}: State={info.State}");

                        // Save to database so it persists
                        _contactsService.UpdateContact(person);

                        _ea.GetEvent<UpdatePresenceStatus>().Publish(person);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            PresenceLog($"[Presence] IncomingPresenceNotify error: {ex.Message}");
            _log.LogError($"IncomingPresenceNotify error: {ex.Message}");
        }
    }
}
