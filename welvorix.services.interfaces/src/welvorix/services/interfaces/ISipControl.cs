/*
 * Managed contract for the native SIP and XMPP engine. It covers media device enumeration and
 * selection, the engine and profile lifecycle, registration and presence, call setup and in-call
 * control, video rendering windows, recording, SMS, and a broad set of XMPP chat, room and push
 * operations. Calls are addressed by integer call ids and accounts by integer profile ids. Native
 * windows pass as IntPtr handles, and callbacks pass as delegate types. SIP and XMPP each have
 * their own processing entry point, ProcessSIPStack and ProcessXmppStack.
 */
using System;
using welvorix.core;

namespace welvorix.services.interfaces
{
public interface ISipControl
{
    /// <summary>
    /// Device members come in three shapes: MacOSDeviceInfo overloads that take a device id,
    /// index-based overloads, and WindowsDeviceInfo overloads. The name queries fill in the info
    /// passed by ref.
    /// </summary>
    void SetPlayoutDevice(MacOSDeviceInfo info, string deviceId);
    void SetCameraDevice(int quality, MacOSDeviceInfo info, string deviceId);
    void SetRecordingDevice(MacOSDeviceInfo info, string deviceId);
    void CameraDeviceName(int index, ref MacOSDeviceInfo info);
    void PlayoutDeviceName(int index, ref MacOSDeviceInfo info);
    void RecordDeviceName(int index, ref MacOSDeviceInfo info);
    void SetPlayoutDevice(int index);
    void SetCameraDevice(int quality, int index);
    void SetRecordingDevice(int index);
    void InitCodecsFactories();
    void CameraDeviceName(int index, ref WindowsDeviceInfo info);
    void PlayoutDeviceName(int index, ref WindowsDeviceInfo info);
    void RecordDeviceName(int index, ref WindowsDeviceInfo info);
    /// <summary>
    /// Returns a bool result and takes a delegate for device-change notifications;
    /// DestroyMediaModule is its counterpart.
    /// </summary>
    bool CreateMediaDeviceModule(DeviceChangedDelegate deviceChangedfunc);
    void DestroyMediaModule();
    int NumPlayoutDevices();
    int NumCameraDevices();
    int NumRecordDevices();
    void SetNewVideoSize(VideoSize size);
    void SendInCallDTMF(int callId, int dtmfch, int mode);
    void StopDtmfChar(int callId);
    /// <summary>
    /// Members come in create and destroy pairs: CreateSIPEngine with DestroySIPEngine, AddProfile
    /// with RemoveProfile, and StartConnection with StopSIPConnection. The create and add members
    /// return bool results.
    /// </summary>
    bool CreateSIPEngine(InteropSettings s, LogSipMessageDelegate logfunc);
    void DestroySIPEngine();
    bool AddProfile(InteropProfile p);
    void RemoveProfile(int p);
    void ProcessSIPStack();
    void SubscribeBusyLamp(InteropProfile p, string aor, bool subscribe);
    void SubscribePresence(InteropProfile p, string aor, bool subscribe);
    void PublishPresence(InteropProfile p, string status, string activity, string note);
    /// <summary>
    /// Registration takes a full InteropProfile, while the later per-profile operations take only
    /// the integer profile id.
    /// </summary>
    bool RegisterProfile(InteropProfile p);
    void ReRegisterProfile(int p);
    void UnregisterProfile(int p);
    void SetOutgoingProfile(int p);
    void UnregisterTerminateProfile(int p, bool stopregister);
    /// <summary>
    /// Takes the timer, registration, incoming text, message and notify callbacks in one call and
    /// returns a bool.
    /// </summary>
    bool StartConnection(ResipTimerDelegate timefunc, Callbacks registercallbacks, IncomingTextDelegate textfunc, MessageCallbacks msgCallbacks, IncomingNotifyDelegate notifyfunc);
    void StopSIPConnection();
    bool MakeNativeOutgoingCall(string dest, int callId, bool useVideo);
    void ReferCall(string dest, int callId, bool attended, int alternate);
    void SetCallControlCallbacks(CallCallbacks callcontrolCallbacks);
    /// <summary>
    /// Renderer setup takes remote, local and buttons window handles plus a size and a resize
    /// delegate; the mobile removal and test renderer variants take fewer arguments.
    /// </summary>
    void SetRemoteRenderer(int callId, IntPtr remotewindow, int width, int height, IntPtr buttonswindow, IntPtr localwindow, VideoResizeDelegate videoResizeFunc);
    void RemoveMobileRenderView(int callId, IntPtr remotewindow);
    void SetLocalRenderer(int callId, IntPtr localwindow, int width, int height, IntPtr buttonswindow, VideoResizeDelegate videoResizeFunc);
    void CreateNativeVideoWindow(int callId, VideoButtonDelegate btnCallback, VideoWindowClosedDelegate closedCallback, string callerName=null);
    void DestroyNativeVideoWindow(int callId);
    void UpdateVideoMuteState(int callId, bool muted);
    void UpdateVideoPauseState(int callId, bool paused);
    void UpdateVideoEnabledState(int callId, bool enabled);
    void UpdateVideoSendState(int callId, bool sending);
    void SetOverlayIcon(IntPtr window, OverlayIconType icon, string description);
    void SetTestLocalRenderer(IntPtr localwindow, int width, int height);
    int QuerySipStack(int param);
    void EndCall(int callId);
    void HoldCall(int callId);
    void UnHoldCall(int callId);
    void ToggleMobileCamera();
    void SetVideoQuality(int quality);
    void SetVideoResolution(int width, int height);
    /// <summary>
    /// Takes caller-allocated width and height arrays with maxCount alongside them, and returns an
    /// int.
    /// </summary>
    int GetCameraSupportedResolutions(int devId, int maxCount, int[] outW, int[] outH);
    void AddVideo(int callId);
    void RefreshCall(int callId);
    void RemoveTransports(InteropSettings s);
    void AddTransports();
    void TerminateConnections();
    void HandleIpChange();
    string GetAccountContact(int profileId);
    void SendStaleContactUnreg(int profileId, string oldContactUri);
    void RemoveVideo(int callId);
    void CheckRenderRate(int callId, ref InteropVideoStats stats);
    void GetCallStats(int callId, ref InteropCallStats stats);
    void SendVideoForCall(bool send, int callId);
    void AnswerCall(int callId, bool acceptVideo);
    void ForwardCall(string destAddr, int callId);
    void DeclineCall(int callId);
    void CancelCall(int callId);
    void MuteCall(bool mute, int callId);
    void SendProvisionalResponse(int callId, bool useVideo);
    void MergeCall(int callId);
    void SplitCall(int callId);
    void SendPushConnect(int profId, string callId, string pushuri, string pushToken = null);
    /// <summary>
    /// The message send methods here return long values, and the XMPP send variants numbered 2 also
    /// return a stanza id through an out parameter.
    /// </summary>
    long SendSMSMessage(string destAddress, int profId, string text, string contentType=null);
	/// <summary>
	/// Recording starts with a file name and a call id; StopRecording carries an endcall flag, and
	/// EndRecording is a separate member.
	/// </summary>
	void StartCallRecording(string file, int callId);
	void StopRecording(int callId, bool endcall);
	void EndRecording(int callId);
    /// <summary>
    /// XMPP members are keyed by profile id and work with JID strings; XmppSetCallbacks and
    /// XmppAddProfile return bool.
    /// </summary>
    bool XmppSetCallbacks(XmppCallbacks callbacks);
    bool XmppAddProfile(InteropXmppProfile profile);
    void XmppRemoveProfile(int profileId);
    bool XmppConnect(int profileId);
    void XmppDisconnect(int profileId);
    void XmppDisconnectAll();
    void ProcessXmppStack();
    long XmppSendMessage(int profileId, string jid, string body);
    long XmppSendMessage2(int profileId, string jid, string body, out string stanzaId);
    void XmppSendChatState(int profileId, string jid, int state);
    void XmppPublishPresence(int profileId, int show, string status);
    void XmppSubscribePresence(int profileId, string jid, bool subscribe);
    void XmppRequestRoster(int profileId);
    void XmppAddContact(int profileId, string jid, string name, string group);
    void XmppRemoveContact(int profileId, string jid);
    void XmppJoinRoom(int profileId, string roomJid, string nick);
    void XmppLeaveRoom(int profileId, string roomJid);
    long XmppSendGroupMessage(int profileId, string roomJid, string body);
    long XmppSendGroupMessage2(int profileId, string roomJid, string body, out string stanzaId);
    void XmppDiscoverRooms(int profileId, string server);
    void XmppConfigureRoom(int profileId, string roomJid, string roomName, string description, bool persistent, bool isPublic, bool membersOnly);
    void XmppInviteToRoom(int profileId, string roomJid, string inviteeJid, string reason);
    void XmppKickFromRoom(int profileId, string roomJid, string nick, string reason);
    void XmppSetRoomSubject(int profileId, string roomJid, string subject);
    void XmppDestroyRoom(int profileId, string roomJid, string reason);
    void XmppQueryJoinedRooms(int profileId);
    void XmppSendChatMarker(int profileId, string jid, string messageId, int markerType);
    void XmppEnableCarbons(int profileId);
    void XmppEnablePush(int profileId, string pushServerJid, string node, string secret);
    void XmppDisablePush(int profileId, string pushServerJid, string node);
    void XmppQueryMam(int profileId, string jid, string since, bool isGroupChat = false);
    void XmppRequestUploadSlot(int profileId, string filename, long fileSize, string contentType);
    void XmppRequestVcard(int profileId, string jid);
    void XmppRespondSubscription(int profileId, string jid, bool accept);
    void XmppSendMessageReaction(int profileId, string jid, string messageId, string emojis);
    void XmppAcceptFileTransfer(int profileId, string sid);
    void XmppRejectFileTransfer(int profileId, string sid);

    /// <summary>
    /// These four members have empty default bodies, so implementers need not provide them, and
    /// calls through the interface do nothing unless an implementation supplies its own.
    /// </summary>
    void RouteCallToDevice(string callId, int profileId)
    {
    }

    void RejectPbxLeg(string callId, int sipCode)
    {
    }

    void SetPushTokenValidator(Func<string, bool> validator)
    {
    }

    void CloseNativeVideoWindow(int callId)
    {
    }
}
}
