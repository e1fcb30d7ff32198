/*
 * Manages push-notification unregistration for SIP profiles and the full XMPP connection
 * lifecycle, forwarding almost every XMPP operation to the `_sipcontrol` stack. The push methods
 * scan the SIP accounts, pick profile ids by the global incoming-calls mode and per-profile flags,
 * and hand the ids to `_pushservice`. `CreateXmppConnection` removes duplicate profiles, fills in
 * missing domain data and registers callbacks once via `_xmppCallbacksSet`. It then removes,
 * re-adds and connects each enabled profile. `StopXmppConnection` clears that flag, so callbacks
 * are registered again on the next connect. When a profile connects, `XmppConnectedCallback`
 * requests the roster, publishes presence and runs the remaining post-connect steps in a fixed
 * order.
 */
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Threading.Tasks;

using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

using Parse;

using Prism.Events;

using Microsoft.Extensions.Logging;

namespace welvorix.business
{
    public partial class RegistrationControl : IRegistrationControl, IConcurrentMessageHandler
    {
        /// <summary>
        /// This method is async void, so callers cannot await it, and any exception in it is caught
        /// and discarded. It collects the profile ids that qualify for push unregistration and
        /// makes one call to the push service for all of them.
        /// </summary>
        public async void PushUnregister()
        {
            try
            {
                // Don't unregister while a push wake is in flight.
                if (_pushWakeCallId != null)
                {
                    // While `_pushWakeCallId` is set, the method returns before reading any
                    // profile, so no account is unregistered during a push wake.
                    _log.LogInformation("PushUnregister skipped: push wake in flight (callId=" + _pushWakeCallId + ")");
                    _ea.GetEvent<LogInfoEvent>().Publish("PushUnregister skipped: push wake in flight");
                    return;
                }
                Preferences prefs = UserPreferences;
                var pushprofid = new List<int>();

                // Is the push notification mode enabled and 
                // push register is supported?
                string pushservice = GetPushUrl("UnregisterAllProfiles");
                _log.LogInformation("PushUnregister " + pushservice);
                _ea.GetEvent<LogInfoEvent>().Publish("PushUnregister " + pushservice);
                foreach (Profile p in Settings.SIPAccounts)
                {
                    // Only profiles whose push registration mode is one of these two strings are
                    // candidates. Any other mode, including null, leaves `doregister` false.
                    bool doregister = (p.PushRegistrationMode == "PushSynchronous" ||
                       p.PushRegistrationMode == "PushSingleRegister");
                    // All four conditions must hold: the global mode is "Push", and the profile
                    // accepts incoming calls, is enabled, and uses one of the two modes above.
                    if ((prefs.incomingCallsMode == "Push") &&
                        p.IncomingCalls && p.AccountEnabled && doregister)
                    {
                        // A profile missing from `PushCallsList` counts as false here, not as an
                        // error.
                        bool pushcallinlist = false;
                        if (PushCallsList.ContainsKey(p.ProfileId))
                        {
                            pushcallinlist = PushCallsList[p.ProfileId];
                        }

                        // A profile is skipped only when it is blocked and also marked true in
                        // `PushCallsList`. For example, blocked with `PushCallsList[id] == true`
                        // is excluded, while blocked with no entry is included.
                        if ((!p.blockregpushcall) || (!pushcallinlist))
                        {
                            pushprofid.Add(p.ProfileId);
                        }
                    }
                }

                // The push service is not contacted at all when no profile qualified.
                if (pushprofid.Count > 0)
                {
                    await _pushservice.UnregisterPushAccount(pushservice, pushprofid, false);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// This is the single-profile form of `PushUnregister`. It checks only the global "Push"
        /// mode and the blocked/in-list rule. It ignores `IncomingCalls`, `AccountEnabled`, the
        /// registration mode and any push wake in flight. It passes true as the last argument,
        /// where the all-profiles path passes false.
        /// </summary>
        public async void PushProfileUnregister(Profile p)
        {
            try
            {
                Preferences prefs = UserPreferences;
                var pushprofid = new List<int>();
                string pushservice = GetPushUrl("UnregisterAllProfiles");
                _log.LogInformation("PushUnregister " + pushservice);
                _ea.GetEvent<LogInfoEvent>().Publish("PushProfileUnregister " + pushservice);

                if (prefs.incomingCallsMode == "Push")
                {
                    bool pushcallinlist = false;
                    if (PushCallsList.ContainsKey(p.ProfileId))
                    {
                        pushcallinlist = PushCallsList[p.ProfileId];
                    }

                    if ((!p.blockregpushcall) || (!pushcallinlist))
                    {
                        pushprofid.Add(p.ProfileId);
                    }
                }

                if (pushprofid.Count > 0)
                {
                    await _pushservice.UnregisterPushAccount(pushservice, pushprofid, true);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The order matters: blocked profiles are unregistered from push first, and only then is a
        /// `RegInitEvent` sent for `profileId`. If the unregister step throws, the exception is
        /// discarded and the registration event is never sent.
        /// </summary>
        public async void SyncBlockedRegPushAccounts(int profileId)
        {
            try
            {
                // We've blocked a new profile from using registration push
                await PushUnregisterBlockedRegAsync();

                // Re-register that account for standard push
                RegInitEvent rev = new RegInitEvent(profileId);
                Service.SendRegistrationEvent(rev);
            }
            catch (Exception) { }
        }

        public async void PushUnregisterBlockedReg()
        {
            await PushUnregisterBlockedRegAsync();
        }

        /// <summary>
        /// This awaitable core is shared by `SyncBlockedRegPushAccounts` and
        /// `PushUnregisterBlockedReg`. It selects the profiles marked `blockregpushcall` that
        /// accept incoming calls, and only when the global mode is "Push". It does not check
        /// `AccountEnabled`.
        /// </summary>
        private async Task PushUnregisterBlockedRegAsync()
        {
            Preferences prefs = UserPreferences;
            var pushprofid = new List<int>();

            // Is the push notification mode enabled and
            // push register is supported?
            string pushservice = GetPushUrl("UnregisterAllProfiles");
            _ea.GetEvent<LogInfoEvent>().Publish("PushUnregisterBlockedReg " + pushservice);
            foreach (Profile p in Settings.SIPAccounts)
            {
                if (prefs.incomingCallsMode == "Push" &&
                    p.IncomingCalls && p.blockregpushcall)
                {
                    pushprofid.Add(p.ProfileId);
                }
            }

            // An empty selection makes no service call.
            if (pushprofid.Count > 0)
            {
                await _pushservice.UnregisterPushAccount(pushservice, pushprofid, false);
            }
        }

        public string GetIPAddress()
        {
            return mCurrentIP;
        }

        public void SendPushConnectMessage(int p, string callId, string puship, string pushToken = null)
        {
            // A null or empty push IP ends the call before anything is sent to the SIP stack. This
            // is logged so the skip can be seen.
            if (puship == null || puship == "")
            {
                _nativeLogger.LogInfo("SendPushConnectMessage: puship is null/empty, skipping");
                return;
            }
            // The log shows only whether a token is present, never its value, along with the SIP
            // stack state and connection phase at the time of the call.
            _nativeLogger.LogInfo($"SendPushConnectMessage: profId={p} callId={callId} puship={puship} token={(!string.IsNullOrEmpty(pushToken) ? "present" : "null")} sipState={mSipStackState} phase={_connectionPhase}");
            try
            {
                _sipcontrol.SendPushConnect(p, callId, puship, pushToken);
                _nativeLogger.LogInfo("SendPushConnectMessage: SendPushConnect completed");
            }
            catch (Exception ex)
            {
                // Failures from `SendPushConnect` are logged and not rethrown, so callers always
                // return normally.
                _nativeLogger.LogInfo("SendPushConnectMessage: EXCEPTION " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// This only records the flag. Nothing else here reacts to it directly.
        /// </summary>
        public void SetPushWakeMode(bool active)
        {
            _pushWakeMode = active;
            _nativeLogger.LogInfo($"SetPushWakeMode: {active}");
        }

        public bool HasPendingPushConnect()
        {
            // Returns true when an explicit push connect is pending, or when a push wake is active
            // and has a call id. An active wake with a null call id does not count.
            return _pushConnectPending || (_pushWakeActive && _pushWakeCallId != null);
        }

        public (int profileId, string callId, string puship) GetPendingPushInfo()
        {
            // Null call id and push IP come back as empty strings, so callers never get null in
            // those fields. The profile id is returned as stored.
            return (_pushWakeProfId, _pushWakeCallId ?? "", _pushWakePushIp ?? "");
        }

        public void AddShutdownObserver(ShutdownEvent ev)
        {
            mShutdownObservers.Add(ev);
        }

        /// <summary>
        /// Each registered observer receives `_backgroundservice` through `ShutdownCompleted`. An
        /// exception from one observer stops the rest from being notified.
        /// </summary>
        public void NotifyShutdownObservers()
        {
            foreach (ShutdownEvent se in mShutdownObservers)
            {
                se.ShutdownCompleted(_backgroundservice);
            }
        }

        public void StopConnection()
        {
            _log.LogInformation(" Stop connection called ");
            // Stopping is a no-op unless the SIP stack reports `SIP_STACK_RUNNING`. A repeated
            // call after the stack has stopped does nothing.
            if (mSipStackState == SipStackState.SIP_STACK_RUNNING)
            {
                _log.LogInformation(" actually stopping the connection ");
                _sipcontrol.StopSIPConnection();
            }
        }

        public void UpdateNotificationView(Dictionary<string, int> store, int profile)
        {
        }

        public void ProcessSIP()
        {
            _sipcontrol.ProcessSIPStack();
        }

        // Mark that the app is going away.
        public void BeginTerminationUnregister()
        {
            // This only sets `IsShuttingDown`. It does not unregister anything itself.
            IsShuttingDown = true;
            _nativeLogger.LogInfo("BeginTerminationUnregister: IsShuttingDown=true");
        }

        // ---- XMPP ----

        #region XMPP Callbacks

        private XmppCallbacks CreateXmppCallbacks()
        {
            // Each delegate is stored in a field as well as in the returned struct, so the
            // delegate objects stay referenced by this instance while the callbacks are in use.
            // This matters when the struct is marshalled to native code as function pointers.
            _xmppConnectedDelegate = XmppConnectedCallback;
            _xmppDisconnectedDelegate = XmppDisconnectedCallback;
            _xmppIncomingMessageDelegate = XmppIncomingMessageHandler;
            _xmppMessageReceiptDelegate = XmppMessageReceiptHandler;
            _xmppChatStateDelegate = XmppChatStateHandler;
            _xmppPresenceDelegate = XmppPresenceHandler;
            _xmppRosterItemDelegate = XmppRosterItemHandler;
            _xmppRosterCompleteDelegate = XmppRosterCompleteHandler;
            _xmppGroupMessageDelegate = XmppGroupMessageHandler;
            _xmppRoomJoinedDelegate = XmppRoomJoinedHandler;
            _xmppRoomLeftDelegate = XmppRoomLeftHandler;
            _xmppRoomOccupantDelegate = XmppRoomOccupantHandler;
            _xmppRoomDiscoveredDelegate = XmppRoomDiscoveredHandler;
            _xmppChatMarkerDelegate = XmppChatMarkerHandler;
            _xmppMamMessageDelegate = XmppMamMessageHandler;
            _xmppMamCompleteDelegate = XmppMamCompleteHandler;
            _xmppUploadSlotDelegate = XmppUploadSlotHandler;
            _xmppVcardDelegate = XmppVcardHandler;
            _xmppSubscriptionRequestDelegate = XmppSubscriptionRequestHandler;
            _xmppMessageReactionDelegate = XmppMessageReactionHandler;
            _xmppFileOfferDelegate = XmppFileOfferHandler;
            _xmppRoomCreatedDelegate = XmppRoomCreatedHandler;
            _xmppRoomInvitationDelegate = XmppRoomInvitationHandler;

            // The returned struct ties each callback slot to its handler. A slot added here needs
            // a matching field above so its delegate is kept referenced in the same way.
            return new XmppCallbacks
            {
                name = "xmppCallbacks",
                connected = _xmppConnectedDelegate,
                disconnected = _xmppDisconnectedDelegate,
                incomingMessage = _xmppIncomingMessageDelegate,
                messageReceipt = _xmppMessageReceiptDelegate,
                chatState = _xmppChatStateDelegate,
                presence = _xmppPresenceDelegate,
                rosterItem = _xmppRosterItemDelegate,
                rosterComplete = _xmppRosterCompleteDelegate,
                groupMessage = _xmppGroupMessageDelegate,
                roomJoined = _xmppRoomJoinedDelegate,
                roomLeft = _xmppRoomLeftDelegate,
                roomOccupant = _xmppRoomOccupantDelegate,
                roomDiscovered = _xmppRoomDiscoveredDelegate,
                chatMarker = _xmppChatMarkerDelegate,
                mamMessage = _xmppMamMessageDelegate,
                mamComplete = _xmppMamCompleteDelegate,
                uploadSlot = _xmppUploadSlotDelegate,
                vcard = _xmppVcardDelegate,
                subscriptionRequest = _xmppSubscriptionRequestDelegate,
                messageReaction = _xmppMessageReactionDelegate,
                fileOffer = _xmppFileOfferDelegate,
                roomCreated = _xmppRoomCreatedDelegate,
                roomInvitation = _xmppRoomInvitationDelegate
            };
        }

        #endregion

        // ---- XMPP Connection Management ----

        public bool CreateXmppConnection()
        {
            // Reduces a profile's Jid to a lower-case bare form, used only for duplicate
            // detection. For example, "User@Host/phone" becomes "user@host". A Jid "user" with
            // Domain "host" becomes "user@host". A null Jid gives an empty string.
            string BareJid(XmppProfile p)
            {
                var j = p.Jid ?? string.Empty;
                if (j.Contains('/')) j = j.Substring(0, j.IndexOf('/'));
                if (!j.Contains('@') && !string.IsNullOrEmpty(p.Domain))
                    j = j + "@" + p.Domain;
                return j.ToLowerInvariant();
            }
            // Any exception in the method is logged and turns into a false return.
            try
            {
                // Profiles whose Jids differ only in the resource suffix
                // are duplicates: keep the one with the lowest Id and
                // remove the others from the native stack and Settings.
                var profilesCollection = Settings.XmppProfiles;
                // Deduplication runs only when there are at least two profiles. Profiles with an
                // empty Jid are left out of grouping, so they are never treated as duplicates.
                if (profilesCollection != null && profilesCollection.Count > 1)
                {
                    var dupes = profilesCollection
                        .Where(p => !string.IsNullOrEmpty(p.Jid))
                        .GroupBy(p => BareJid(p))
                        .Where(g => g.Count() > 1)
                        .ToList();
                    foreach (var group in dupes)
                    {
                        // The lowest Id wins. For example, if ids 3 and 7 share a bare Jid, 7 is
                        // removed and 3 is kept.
                        var keep = group.OrderBy(p => p.Id).First();
                        // `ToList` takes a snapshot of the group before removal, so
                        // `Settings.RemoveXmppProfile` does not change the sequence being
                        // iterated.
                        foreach (var dupe in group.Where(p => p.Id != keep.Id).ToList())
                        {
                            _nativeLogger.LogInfo($"[XMPP-CONN] Removing duplicate XMPP profile id={dupe.Id} jid={dupe.Jid} (keeping id={keep.Id})");
                            // A failure removing the profile from the native stack is ignored, so
                            // the Settings removal below still runs.
                            try { _sipcontrol.XmppRemoveProfile(dupe.Id); } catch { }
                            Settings.RemoveXmppProfile(dupe);
                        }
                    }
                }

                // The profile list is read again after deduplication, so the loop below works on
                // the current list.
                var profiles = Settings.XmppProfiles;
                _nativeLogger.LogInfo($"[XMPP-CONN] CreateXmppConnection: profiles={profiles?.Count ?? 0}");
                if (profiles == null || profiles.Count == 0)
                {
                    _nativeLogger.LogInfo("[XMPP-CONN] No XMPP profiles configured");
                    // Having no profiles counts as success. The callbacks are not registered in
                    // this case.
                    return true;
                }

                // Set callbacks once
                if (!_xmppCallbacksSet)
                {
                    var callbacks = _xmppCallbacks;
                    var ok = _sipcontrol.XmppSetCallbacks(callbacks);
                    _nativeLogger.LogInfo($"[XMPP-CONN] XmppSetCallbacks returned {ok}");
                    if (!ok) return false;
                    _xmppCallbacksSet = true;
                }

                // Get default domain from first config
                string defaultDomain = "";
                // The default domain comes from the first config entry's `xmppDomain`. If that is
                // missing, it comes from the first profile that has a Domain. If neither exists,
                // no fix-up happens.
                var configs = Settings.Config;
                var cfg = configs?.FirstOrDefault();
                if (cfg != null && !string.IsNullOrEmpty(cfg.xmppDomain))
                    defaultDomain = cfg.xmppDomain;

                // Fallback: try to get domain from existing profiles
                if (string.IsNullOrEmpty(defaultDomain))
                {
                    var existingProfile = profiles.FirstOrDefault(p => !string.IsNullOrEmpty(p.Domain));
                    if (existingProfile != null)
                        defaultDomain = existingProfile.Domain;
                }

                foreach (var xp in profiles)
                {
                    // Fix up missing Domain/Server
                    if (!string.IsNullOrEmpty(defaultDomain))
                    {
                        bool changed = false;
                        // Domain is filled first, so the Server fallback on the next step can use
                        // it. For example, a profile with no Domain or Server gets the default
                        // domain for both.
                        if (string.IsNullOrEmpty(xp.Domain))
                        {
                            xp.Domain = defaultDomain;
                            changed = true;
                        }
                        if (string.IsNullOrEmpty(xp.Server))
                        {
                            xp.Server = xp.Domain;
                            changed = true;
                        }
                        // A bare user name gets the profile's Domain appended. For example, Jid
                        // "user" with Domain "host" becomes "user@host". A Jid that already
                        // contains '@' is left alone.
                        if (!string.IsNullOrEmpty(xp.Jid) && !xp.Jid.Contains('@'))
                        {
                            xp.Jid = xp.Jid + "@" + xp.Domain;
                            changed = true;
                        }
                        if (changed)
                        {
                            _nativeLogger.LogInfo($"[XMPP-CONN] Fixed up profile {xp.Id}: Jid={xp.Jid}, Domain={xp.Domain}, Server={xp.Server}");
                            // Settings are written back only for a profile that changed, so
                            // unchanged profiles cause no update.
                            Settings.UpdateXmppProfile(xp);
                        }
                    }

                    _nativeLogger.LogInfo($"[XMPP-CONN] Profile: Id={xp.Id}, Jid={xp.Jid}, AccountName={xp.AccountName}, Domain={xp.Domain}, " +
                                          $"Server={xp.Server}, Port={xp.Port}, UseTLS={xp.UseTLS}, VerifyCert={xp.VerifyCert}, " +
                                          $"Enabled={xp.AccountEnabled}");
                    Console.WriteLine($"[XMPP-CONN] Profile: Id={xp.Id}, Jid={xp.Jid}, AccountName={xp.AccountName}, Domain={xp.Domain}, " +
                                      $"Server={xp.Server}, Port={xp.Port}, UseTLS={xp.UseTLS}, VerifyCert={xp.VerifyCert}, " +
                                      $"Enabled={xp.AccountEnabled}");

                    // Disabled profiles keep any fixed-up data but are not added to or connected
                    // on the native stack.
                    if (!xp.AccountEnabled)
                    {
                        _nativeLogger.LogInfo($"[XMPP-CONN] Skipping disabled profile {xp.Id}");
                        continue;
                    }

                    // Remove old profile first (handles reconnect)
                    _sipcontrol.XmppRemoveProfile(xp.Id);

                    // Removing before adding lets this method run again to reconnect without the
                    // stack already holding the profile id.
                    var interopProfile = XmppProfile.ToInterop(xp);
                    var added = _sipcontrol.XmppAddProfile(interopProfile);
                    _nativeLogger.LogInfo($"[XMPP-CONN] XmppAddProfile({xp.Id}, {xp.Jid}) returned {added}");

                    // A connect is attempted only when the add succeeded. The connect result is
                    // only logged, and a failed add or connect still leads to a true return for
                    // the whole method.
                    if (added)
                    {
                        var connected = _sipcontrol.XmppConnect(xp.Id);
                        _nativeLogger.LogInfo($"[XMPP-CONN] XmppConnect({xp.Id}) returned {connected}");
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _nativeLogger.LogInfo("[XMPP-CONN] Exception: " + ex.Message + "\n" + ex.StackTrace);
                _log.LogError("CreateXmppConnection error: " + ex.Message);
                return false;
            }
        }

        public void StopXmppConnection()
        {
            try
            {
                // The callback flag is cleared only after the disconnect succeeds. If
                // `XmppDisconnectAll` throws, the flag stays set and callbacks are not registered
                // again on the next connect.
                _sipcontrol.XmppDisconnectAll();
                _xmppCallbacksSet = false;
                _nativeLogger.LogInfo("StopXmppConnection: disconnected all XMPP profiles");
            }
            catch (Exception ex)
            {
                _log.LogError("StopXmppConnection error: " + ex.Message);
            }
        }

        public void XmppProfileToggled(XmppProfile profile)
        {
            try
            {
                // Enabling repeats the per-profile steps of `CreateXmppConnection`: callbacks
                // once, remove, add, then connect if added. It skips deduplication and the domain,
                // server and Jid fix-up. The log shows only the password length, with -1 for null.
                if (profile.AccountEnabled)
                {
                    _nativeLogger.LogInfo($"[XMPP-CONN] Profile {profile.Id} ({profile.Jid}) enabled, passLen={profile.Password?.Length ?? -1}, domain={profile.Domain}, connecting...");
                    if (!_xmppCallbacksSet)
                    {
                        var ok = _sipcontrol.XmppSetCallbacks(_xmppCallbacks);
                        _nativeLogger.LogInfo($"[XMPP-CONN] XmppSetCallbacks returned {ok}");
                        // When callback registration fails, the profile is neither added nor
                        // connected, and the flag stays false so a later attempt retries.
                        if (!ok) return;
                        _xmppCallbacksSet = true;
                    }
                    _sipcontrol.XmppRemoveProfile(profile.Id);
                    var interopProfile = XmppProfile.ToInterop(profile);
                    var added = _sipcontrol.XmppAddProfile(interopProfile);
                    _nativeLogger.LogInfo($"[XMPP-CONN] XmppAddProfile({profile.Id}) returned {added}");
                    if (added)
                    {
                        var connected = _sipcontrol.XmppConnect(profile.Id);
                        _nativeLogger.LogInfo($"[XMPP-CONN] XmppConnect({profile.Id}) returned {connected}");
                    }
                }
                else
                {
                    _nativeLogger.LogInfo($"[XMPP-CONN] Profile {profile.Id} ({profile.Jid}) disabled, disconnecting...");
                    // Disabling only disconnects. The profile stays added on the native stack
                    // until a later remove.
                    _sipcontrol.XmppDisconnect(profile.Id);
                }
            }
            catch (Exception ex)
            {
                _nativeLogger.LogInfo("[XMPP-CONN] XmppProfileToggled error: " + ex.Message);
            }
        }

        public void ProcessXmpp()
        {
            _sipcontrol.ProcessXmppStack();
        }

        // ---- XMPP Messaging ----

        public long XmppSendMessage(int profileId, string jid, string body)
        {
            return _sipcontrol.XmppSendMessage(profileId, jid, body);
        }

        public long XmppSendMessage2(int profileId, string jid, string body, out string stanzaId)
        {
            return _sipcontrol.XmppSendMessage2(profileId, jid, body, out stanzaId);
        }

        public void XmppSendChatState(int profileId, string jid, XmppChatState state)
        {
            // The chat state enum is passed to the stack as its integer value.
            _sipcontrol.XmppSendChatState(profileId, jid, (int)state);
        }

        // ---- XMPP Presence ----

        public void XmppPublishPresence(int profileId, int show, string status)
        {
            _nativeLogger.LogInfo($"[XMPP-PRESENCE] XmppPublishPresence called: profileId={profileId}, show={show}, status={status}");
            _sipcontrol.XmppPublishPresence(profileId, show, status);
        }

        public void XmppSubscribePresence(int profileId, string jid, bool subscribe)
        {
            _sipcontrol.XmppSubscribePresence(profileId, jid, subscribe);
        }

        // ---- XMPP Roster ----

        public void XmppRequestRoster(int profileId)
        {
            _sipcontrol.XmppRequestRoster(profileId);
        }

        public void XmppAddContact(int profileId, string jid, string name, string group)
        {
            _sipcontrol.XmppAddContact(profileId, jid, name, group);
        }

        public void XmppRemoveContact(int profileId, string jid)
        {
            _sipcontrol.XmppRemoveContact(profileId, jid);
        }

        // ---- XMPP Group Chat (MUC) ----

        public void XmppJoinRoom(int profileId, string roomJid, string nick)
        {
            _sipcontrol.XmppJoinRoom(profileId, roomJid, nick);
        }

        public void XmppLeaveRoom(int profileId, string roomJid)
        {
            _sipcontrol.XmppLeaveRoom(profileId, roomJid);
        }

        public long XmppSendGroupMessage2(int profileId, string roomJid, string body, out string stanzaId)
        {
            return _sipcontrol.XmppSendGroupMessage2(profileId, roomJid, body, out stanzaId);
        }

        public long XmppSendGroupMessage(int profileId, string roomJid, string body)
        {
            return _sipcontrol.XmppSendGroupMessage(profileId, roomJid, body);
        }

        public void XmppDiscoverRooms(int profileId, string server)
        {
            _sipcontrol.XmppDiscoverRooms(profileId, server);
        }

        public void XmppConfigureRoom(int profileId, string roomJid,
            string roomName, string description, bool persistent, bool isPublic, bool membersOnly)
        {
            _sipcontrol.XmppConfigureRoom(profileId, roomJid, roomName, description, persistent, isPublic, membersOnly);
        }

        public void XmppInviteToRoom(int profileId, string roomJid, string inviteeJid, string reason)
        {
            _sipcontrol.XmppInviteToRoom(profileId, roomJid, inviteeJid, reason);
        }

        public void XmppKickFromRoom(int profileId, string roomJid, string nick, string reason)
        {
            _sipcontrol.XmppKickFromRoom(profileId, roomJid, nick, reason);
        }

        public void XmppSetRoomSubject(int profileId, string roomJid, string subject)
        {
            _sipcontrol.XmppSetRoomSubject(profileId, roomJid, subject);
        }

        public void XmppDestroyRoom(int profileId, string roomJid, string reason)
        {
            _sipcontrol.XmppDestroyRoom(profileId, roomJid, reason);
        }

        public void XmppQueryJoinedRooms(int profileId)
        {
            _sipcontrol.XmppQueryJoinedRooms(profileId);
        }

        // ---- XMPP Room Occupancy Queries ----

        public Dictionary<string, int> GetRoomOccupants(string roomJid)
        {
            // Returns a copy, so callers cannot change the stored occupant map. An unknown room
            // gives a new empty dictionary rather than null.
            if (_roomOccupants.TryGetValue(roomJid, out var occupants))
                return new Dictionary<string, int>(occupants);
            return new Dictionary<string, int>();
        }

        public int GetRoomAffiliation(string roomJid, string nick)
        {
            // A result of 0 covers both an unknown room and an unknown nick in a known room, so
            // callers cannot tell these apart from a stored 0.
            if (_roomAffiliations.TryGetValue(roomJid, out var affiliations) &&
                affiliations.TryGetValue(nick, out var aff))
                return aff;
            return 0;
        }

        // ---- XMPP Chat Markers ----

        public void XmppSendChatMarker(int profileId, string jid, string messageId, int markerType)
        {
            _sipcontrol.XmppSendChatMarker(profileId, jid, messageId, markerType);
        }

        // ---- XMPP Carbons ----

        public void XmppEnableCarbons(int profileId)
        {
            _sipcontrol.XmppEnableCarbons(profileId);
        }

        // ---- XMPP Push (XEP-0357) ----

        public void XmppEnablePush(int profileId, string pushServerJid, string node, string secret)
        {
            _sipcontrol.XmppEnablePush(profileId, pushServerJid, node, secret);
        }

        public void XmppDisablePush(int profileId, string pushServerJid, string node)
        {
            _sipcontrol.XmppDisablePush(profileId, pushServerJid, node);
        }

        // ---- XMPP MAM ----

        public void XmppQueryMam(int profileId, string jid, string since, bool isGroupChat = false)
        {
            _sipcontrol.XmppQueryMam(profileId, jid, since, isGroupChat);
        }

        // ---- XMPP HTTP Upload ----

        public void XmppRequestUploadSlot(int profileId, string filename, long fileSize, string contentType)
        {
            _sipcontrol.XmppRequestUploadSlot(profileId, filename, fileSize, contentType);
        }

        // ---- XMPP vCard ----

        public void XmppRequestVcard(int profileId, string jid)
        {
            _sipcontrol.XmppRequestVcard(profileId, jid);
        }

        // ---- XMPP Subscription ----

        public void XmppRespondSubscription(int profileId, string jid, bool accept)
        {
            _sipcontrol.XmppRespondSubscription(profileId, jid, accept);
        }

        // ---- XMPP Message Reactions ----

        public void XmppSendMessageReaction(int profileId, string jid, string messageId, string emojis)
        {
            _sipcontrol.XmppSendMessageReaction(profileId, jid, messageId, emojis);
        }

        // ---- XMPP File Transfer ----

        public void XmppAcceptFileTransfer(int profileId, string sid)
        {
            _sipcontrol.XmppAcceptFileTransfer(profileId, sid);
        }

        public void XmppRejectFileTransfer(int profileId, string sid)
        {
            _sipcontrol.XmppRejectFileTransfer(profileId, sid);
        }

        /// <summary>
        /// Runs when the native stack reports that a profile connected. The connection-state event
        /// is published before the try block, so listeners hear about the connection even if the
        /// later post-connect steps fail.
        /// </summary>
        public void XmppConnectedCallback(int xmppProfileId)
        {
            _nativeLogger.LogInfo($"XmppConnectedCallback: profileId={xmppProfileId}");

            _log.LogInformation($"XMPP connected: profileId={xmppProfileId}");

            // Reset vCard dedupe so avatars are re-fetched on this reconnect
            _vcardRequested.Clear();

            // Track which XMPP profiles are live.
            _connectedXmppProfileIds.Add(xmppProfileId);

            _ea.GetEvent<XmppConnectionStateEvent>().Publish(new XmppConnectionInfo
            {
                ProfileId = xmppProfileId,
                Connected = true,
                ErrorCode = 0
            });

            // Publish initial roster + presence on connect
            try
            {
                // Request roster from server
                _sipcontrol.XmppRequestRoster(xmppProfileId);
                _nativeLogger.LogInfo($"XMPP: requested roster for profileId={xmppProfileId}");

                // Publish presence. In the background announce offline;
                // otherwise restore the user's last presence state.
                int show; string status;
                // In the background phase, offline presence (show 5) is always published, whatever
                // presence the user saved.
                if (_connectionPhase == ConnectionPhase.Background)
                {
                    show = 5; status = "Offline";
                    Console.WriteLine($"[XMPP-CONN] App in background — publishing offline presence for profileId={xmppProfileId}");
                }
                else
                {
                    show = 0; status = "Available";
                    // With no config, or a saved state of Online, the default show 0 "Available"
                    // is kept.
                    var cfg = _settings?.Config?.FirstOrDefault();
                    Console.WriteLine($"[XMPP-CONN] lastPresenceState={cfg?.lastPresenceState ?? -1}");
                    if (cfg != null && cfg.lastPresenceState != (int)PresenceState.Online)
                    {
                        (show, status) = (PresenceState)cfg.lastPresenceState switch
                        {
                            PresenceState.Away => (1, "Away"),
                            PresenceState.Busy => (3, "Busy"),
                            PresenceState.OnThePhone => (3, "On The Phone"),
                            PresenceState.DoNotDisturb => (3, "Do Not Disturb"),
                            PresenceState.Offline => (5, "Offline"),
                            _ => (0, "Available")
                        };
                    }
                }
                Console.WriteLine($"[XMPP-CONN] Publishing presence: show={show} note={status} for profileId={xmppProfileId}");
                _sipcontrol.XmppPublishPresence(xmppProfileId, show, status);
                _nativeLogger.LogInfo($"XMPP: published presence show={show} note={status} for profileId={xmppProfileId}");

                // Enable carbons for multi-device message mirroring
                _sipcontrol.XmppEnableCarbons(xmppProfileId);
                _nativeLogger.LogInfo($"XMPP: enabled carbons for profileId={xmppProfileId}");

                // Enable push notifications (XEP-0357)
                EnableXmppPush(xmppProfileId);

                // Auto-rejoin rooms
                AutoRejoinRooms(xmppProfileId);

                // Sync MAM on connect
                SyncMamOnConnect(xmppProfileId);
            }
            catch (Exception ex)
            {
                _log.LogError("XMPP post-connect error: " + ex.Message);
            }
        }
    }
}
