namespace welvorix.services.interfaces;

using Prism.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using welvorix.core;

/// <summary>
/// Central control of SIP and XMPP stacks: account lifecycle, native callbacks, push wake-up and
/// messaging.
/// </summary>
public interface IRegistrationControl : IConcurrentMessageHandler
{
    IBackgroundService Service { get; }
    ISettingsService SettingsService { get; set; }
    bool IsShuttingDown { get; }
    void StartControlledShutdown();
    SipStackState CurrentSipStackState();
    /// <summary>
    /// Maps profile id to a flag; a second call for the same id should overwrite the entry.
    /// </summary>
    void AddToPushCallsList(int profileId, bool value);
    List<AccountInfo> DisplayState { get; set; }
    Dictionary<int, bool> PushCallsList { get; }
    /// <summary>
    /// Maps string keys to push IPs as given in push connect messages.
    /// </summary>
    Dictionary<string, string> PushIPList { get; set; }
    IEventAggregator EventAggregator { get; set; }
    DeviceChangedDelegate GetDeviceChangedDelegate();
    void SetAudioService(IAudioService audioService);
    /// <summary>
    /// The notifications flag lets bulk or silent saves skip the enabled or disabled events.
    /// </summary>
    void SaveProfiles(Profile p, bool sendNotifications = true);
    void SendAccountEnabledNotification(Profile p);
    void SendAccountDisabledNotification(Profile p);
    void InitNewSIPAccount(Profile p);
    void DeleteSIPAccount(Profile p);
    void ReinitSIPAccount(Profile p);
    /// <summary>
    /// Takes and returns raw ints; their meaning is decided by the native stack.
    /// </summary>
    int QuerySipStack(int param);
    bool CreateSIPUserAgent();
    void DestroyUserAgent();
    bool CreateSIPConnection();
    bool CreateMediaDeviceModule();
    void StopConnection();
    /// <summary>
    /// The message arrives as a native pointer, so it must be read before the call returns.
    /// </summary>
    void LogSipMessage(IntPtr msg);
    void DeviceChanged();
    void RemoveTransports();
    void AddTransports();
    void PushConnectSuccess();
    void PushConnectFailure();
    void SetOverlayIcon(IntPtr window, OverlayIconType icon, string description);
    void IncomingBLFError(IntPtr user, int statusCode);
    /// <summary>
    /// Links a real profile id to the profile used for push, both as integer ids.
    /// </summary>
    void SetPushProfile(int real, int pp);
    /// <summary>
    /// The push token is optional and defaults to null when none is sent.
    /// </summary>
    void SendPushConnectMessage(int p, string callId, string puship, string pushToken = null);
    /// <summary>
    /// Switch all SIP stacks between wake mode (transports suspended) and normal mode (transports
    /// re-added but not yet opened). The actual open waits for OnDeviceChanged to fire.
    /// </summary>
    void SetPushWakeMode(bool active);
    /// <summary>True if a push connect info has been received but not yet consumed.</summary>
    bool HasPendingPushConnect();
    /// <summary>Returns push connect fields and marks them as consumed (on-demand model).</summary>
    (int profileId, string callId, string puship) GetPendingPushInfo();
    void ClearPushCallsList();
    void RemoveFromPushCallsList(int profileId);
    /// <summary>Sync m_blocked_reg to match the current push_profiles setting for the given profile.</summary>
    void SyncBlockedRegPushAccounts(int profileId);
    bool PushCallsListContains(int profileId);
    /// <summary>Unregister push accounts that were blocked before a shutdown.
    /// Call after background service starts so native calls reach the registered SIP thread.</summary>
    void PushUnregisterBlockedReg();
    /// <summary>Register a specific SIP profile without blocking. Call PushUnregisterBlockedReg() afterwards to go to wake mode.
    /// Pass foreground=true when the UI will navigate to the call screen, preventing the native code
    /// from immediately switching back to wake mode.</summary>
    void PushProfileRegister(Profile p, bool foreground = false);
    /// <summary>Tear down the transport for a specific SIP account so it shows Disabled after a push session.</summary>
    void PushProfileUnregister(Profile p);
    /// <summary>
    /// Restore push registrations for profiles whose native state was lost (process restart).
    /// </summary>
    void EnsurePushRegistration();
    /// <summary>
    /// Every argument is a native pointer, valid only while the callback runs.
    /// </summary>
    void IncomingBLFNotify(IntPtr state, IntPtr entity, IntPtr remote, IntPtr local, IntPtr domain, IntPtr from);
    void IncomingPresenceNotify(IntPtr entity, IntPtr status, IntPtr note, IntPtr activity);
    void IncomingPresenceError(IntPtr user, int statusCode);
    void IncomingNotify(bool showMail, IntPtr IntPtrNewMsg, IntPtr IntPtrOldMsg, IntPtr vmuri, int profile);
    /// <summary>
    /// The handle and profile are integers matching those used in SendSimpleMessage.
    /// </summary>
    void IncomingTextMessage(int handle, IntPtr textinfoptr, int profile);
    /// <summary>
    /// Returns a long handle that MessageSuccess or MessageFailure later report against.
    /// </summary>
    long SendSimpleMessage(string dest, int profId, string text, string contentType = null);
    void MessageFailure(int handle, int code);
    void MessageSuccess(int handle, int code);
    void RegisterSuccessCallback(int profile, int code);
    void ReRegisterCallback(int profile, int code);
    void RegisterRetryCallback(int profile, int code);
    void RegisterFailureCallback(int profile, int statuscode);
    void RegisterRemoveCallback(int profile, int code);
    /// <summary>
    /// The next three entry points feed events into the registration, tunnel and connection state
    /// queues.
    /// </summary>
    void ProcessEventQueueControl(RegMachineEvent ev);
    void ProcessTunnelEventQueueControl(TunnelStateEvent ev);
    void ProcessConnectionEventQueueControl(ConnectionStateEvent ev);
    void ProcessSIP();
    void BeginTerminationUnregister();
    /// <summary>
    /// Lets native code start or stop the managed timer that drives SIP processing.
    /// </summary>
    void StartResipTimerFromNative(bool start);
    /// <summary>
    /// The next two entry points add a profile to two separate lists, TM and SM, which must be kept
    /// in step.
    /// </summary>
    void AddProfileToTMList(Profile p);
    void AddProfileToSMList(Profile p);
    void ClearStateMachines();
    void SetOutgoingProfile(int p);
    void RemoveProfileFromSMList(int profileId);
    void RemoveSIPProfile(int profileId);

    // XMPP / Offchat
    IReadOnlyCollection<int> ConnectedXmppProfileIds { get; }
    bool CreateXmppConnection();
    void StopXmppConnection();
    void XmppProfileToggled(XmppProfile profile);
    void ProcessXmpp();
    void XmppConnectedCallback(int xmppProfileId);
    void XmppDisconnectedCallback(int xmppProfileId, int errorCode);
    long XmppSendMessage(int profileId, string jid, string body);
    /// <summary>
    /// Same as XmppSendMessage, but also returns the stanza id so receipts and markers can be
    /// matched.
    /// </summary>
    long XmppSendMessage2(int profileId, string jid, string body, out string stanzaId);
    void XmppSendChatState(int profileId, string jid, XmppChatState state);
    void PublishPresence(string status, string activity, string note);
    void XmppPublishPresence(int profileId, int show, string status);
    void XmppSubscribePresence(int profileId, string jid, bool subscribe);
    void XmppRequestRoster(int profileId);
    void XmppAddContact(int profileId, string jid, string name, string group);
    void XmppRemoveContact(int profileId, string jid);
    void XmppJoinRoom(int profileId, string roomJid, string nick);
    void XmppLeaveRoom(int profileId, string roomJid);
    long XmppSendGroupMessage(int profileId, string roomJid, string body);
    /// <summary>
    /// Group counterpart of XmppSendMessage2, also returning the stanza id.
    /// </summary>
    long XmppSendGroupMessage2(int profileId, string roomJid, string body, out string stanzaId);
    void XmppDiscoverRooms(int profileId, string server);
    void XmppConfigureRoom(int profileId, string roomJid, string roomName, string description, bool persistent, bool isPublic, bool membersOnly);
    void XmppInviteToRoom(int profileId, string roomJid, string inviteeJid, string reason);
    void XmppKickFromRoom(int profileId, string roomJid, string nick, string reason);
    void XmppSetRoomSubject(int profileId, string roomJid, string subject);
    void XmppDestroyRoom(int profileId, string roomJid, string reason);
    void XmppQueryJoinedRooms(int profileId);
    /// <summary>
    /// Maps occupant nick to an integer role or affiliation for the room.
    /// </summary>
    Dictionary<string, int> GetRoomOccupants(string roomJid);
    int GetRoomAffiliation(string roomJid, string nick);
    void XmppSendChatMarker(int profileId, string jid, string messageId, int markerType);
    void XmppEnableCarbons(int profileId);
    void XmppEnablePush(int profileId, string pushServerJid, string node, string secret);
    void XmppDisablePush(int profileId, string pushServerJid, string node);
    /// <summary>
    /// The since value is passed as a string; isGroupChat switches the query to a room archive.
    /// </summary>
    void XmppQueryMam(int profileId, string jid, string since, bool isGroupChat = false);
    void XmppRequestUploadSlot(int profileId, string filename, long fileSize, string contentType);
    void XmppRequestVcard(int profileId, string jid);
    void XmppRespondSubscription(int profileId, string jid, bool accept);
    void XmppSendMessageReaction(int profileId, string jid, string messageId, string emojis);
    void XmppAcceptFileTransfer(int profileId, string sid);
    void XmppRejectFileTransfer(int profileId, string sid);
}
