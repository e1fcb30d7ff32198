using System;
using System.Threading;
using welvorix.core;

namespace welvorix.business;

using welvorix.services.interfaces;

/// <summary>
/// Thin wrapper over the native engine. Most requests become no-ops while no engine exists, but
/// members that dereference the engine directly need CreateSIPEngine to have succeeded first.
/// </summary>
public class SipControl : ISipControl
{
    // Mobile media core
    protected MediaCore?  _mediaCore;
    // SIP Engine (uses the media core or device module reference)
    protected SipEngine?  _engine;
    // Device media engine module
    protected MediaDeviceModule? _deviceModule;

    /// <summary>
    /// Nothing is created here. The media core, the device module and the engine each come from
    /// their own Create call.
    /// </summary>
    public SipControl()
    {
    }
    // Overridden on platforms that need their own native codec factories.
    public virtual void InitCodecsFactories()
    {
    }
    /// <summary>
    /// The device and camera members below are no-ops in the base class and only do work where a
    /// platform subclass overrides them.
    /// </summary>
    public virtual void ToggleMobileCamera()
    {
    }
    public virtual void SetPlayoutDevice(MacOSDeviceInfo info, string deviceId)
    {
    }
    public virtual void SetCameraDevice(int quality, MacOSDeviceInfo info, string deviceId)
    {
    }
    public virtual void SetRecordingDevice(MacOSDeviceInfo info, string deviceId)
    {
    }
    public virtual void CameraDeviceName(int index, ref MacOSDeviceInfo info)
    {
    }
    public virtual void PlayoutDeviceName(int index, ref MacOSDeviceInfo info)
    {
    }
    public virtual void RecordDeviceName(int index, ref MacOSDeviceInfo info)
    {
    }
    /// <summary>
    /// Index-based overloads pair with the Windows device info types. The overloads above take a
    /// device ID string with the MacOS info type.
    /// </summary>
    public virtual void SetPlayoutDevice(int index) {}
    public virtual void SetRecordingDevice(int index) {}
    public virtual void SetCameraDevice(int quality, int index) { }
    public virtual void CameraDeviceName(int index, ref WindowsDeviceInfo info) { }
    public virtual void PlayoutDeviceName(int index, ref WindowsDeviceInfo info) { }
    public virtual void RecordDeviceName(int index, ref WindowsDeviceInfo info) { }
    /// <summary>
    /// No-op unless overridden.
    /// </summary>
    public virtual void SetNewVideoSize(VideoSize size)
    {
    }
    /**
    * create the mobile media core object
    * @return true if successful 
    */
    public bool CreateMediaCore()
    {
        // Create this before CreateSIPEngine, because the engine receives the media core reference
        // only when it is constructed.
        _mediaCore = new MediaCore();
        if (_mediaCore != null)
        {
            return true;
        }
        return false;
    }
    /**
    * destroy the mobile media core 
    */
    public void DestroyMediaCore()
    {
        // Requires CreateMediaCore to have run; calling this with no core throws.
        _mediaCore.Dispose();
        // Cleared so a later CreateSIPEngine sees no media core.
        _mediaCore = null;
    }

    /**
     * create the device media engine
     * @param deviceChangedfunc device change callback
     * @return true if successful
     */

    public virtual bool CreateMediaDeviceModule(DeviceChangedDelegate deviceChangedfunc)
    {
        // The engine is built on both handles, so the media core comes first, then the device
        // module once; later calls keep the first deviceChangedfunc.
        if (_mediaCore == null)
        {
            CreateMediaCore();
        }
        if (_deviceModule == null)
        {
            _deviceModule = new MediaDeviceModule(_mediaCore, deviceChangedfunc);
        }
        return true;
    }
    /**
     * destroy the MediaDeviceModule that runs the device media engine
     */
    public void DestroyMediaModule()
    {
        // Requires a created device module; calling this without one throws.
        _deviceModule.Dispose();
        _deviceModule = null;
    }

    /**
     * Return the number of configured audio playout devices ( speaker output)
     * @return the count
     */
    public int NumPlayoutDevices()
    {
        // With no device module every device count is 0, so callers can loop over the count
        // without a null check.
        if (_deviceModule != null)
        {
            return _deviceModule.NumPlayoutDevices();
        }
        return 0;
    }
    /**
     * Return the number of configured video input devices (cameras) 
     * @return the count
     */
    public int NumCameraDevices()
    {
        if (_deviceModule != null)
        {
            return _deviceModule.NumCameraDevices();
        }
        return 0;
    }
    /**
     * Return the number of configured audio recording devices (microphone input)
     * @return the count
     */
    public int NumRecordDevices()
    {
        if (_deviceModule != null)
        {
            return _deviceModule.NumRecordDevices();
        }
        return 0;
    }
    /**
     * Configure source for camera test renderer.
     * @param localwindow rendering context
     */
    public void SetTestLocalRenderer(nint localwindow, int width, int height)
    {
        // Unlike the count queries, this needs the device module to exist.
        _deviceModule.SetTestLocalRenderer(localwindow, width, height);
    }
    /**
     * Create the interop instance of the SIP Engine and link it to the media core object or device media engine
     * @param Interop settings struct
     * @param sip messages log callback function
     * @return true if successful
     */
    public bool CreateSIPEngine(InteropSettings s, LogSipMessageDelegate logfunc)
    {
        // Any exception from engine construction is logged and turned into false instead of
        // reaching the caller.
        try
        {
            // Logs which of the two media objects is missing, since the engine is linked only to
            // whatever exists at this moment.
            SipControlLog($"CreateSIPEngine: _mediaCore null={_mediaCore == null}, _deviceModule null={_deviceModule == null}");
            // If this constructor throws, the assignment never happens and _engine keeps its
            // previous value.
            _engine = new SipEngine(s, _mediaCore, _deviceModule, logfunc);
            // Handle is printed in hex to match native-side logs.
            SipControlLog($"CreateSIPEngine: engine created, handle={_engine.Handle():X}");
            if (_engine != null)
            {
                return true;
            }
            return false;
        }
        catch (Exception e)
        {
            SipControlLog($"CreateSIPEngine EXCEPTION: {e.GetType().Name}: {e.Message}");
            SipControlLog($"CreateSIPEngine StackTrace: {e.StackTrace}");
            return false;
        }
    }

    private static void SipControlLog(string message)
    {
        // Prefixes each message so wrapper lines can be told apart from engine lines in the shared
        // log.
        SipEngine.SipEngineLog($"[SipControl] {message}");
    }
    /**
     * Destroy the interop instance of the SIP engine
     */
    public void DestroySIPEngine()
    {
        // Takes the engine out atomically. A concurrent or repeated call then gets null and does
        // not dispose twice, and every later ?. call becomes a no-op.
        Interlocked.Exchange(ref _engine, null)?.Dispose();
    }
    /**
     * Add a SIP profile to the engine
     * @param p interop profilestruct
     * @return true if profile was added
     */
    public bool AddProfile(InteropProfile p)
    {
        // Needs a created engine; calling this without one throws.
        return _engine.AddProfile(p);
    }
    /**
     * Process the SIP stack
     */
    public void ProcessSIPStack()
    {
        // Safe to call from a polling loop before the engine exists or after it is destroyed.
        if (_engine != null)
        {
            _engine.ProcessSIPStack();
        }
    }
    public void SubscribeBusyLamp(InteropProfile p, string aor, bool subscribe)
    {
        _engine?.SubscribeBusyLamp(p, aor, subscribe);
    }
    public void SubscribePresence(InteropProfile p, string aor, bool subscribe)
    {
        _engine?.SubscribePresence(p, aor, subscribe);
    }
    public void PublishPresence(InteropProfile p, string status, string activity, string note)
    {
        _engine?.PublishPresence(p, status, activity, note);
    }
    /**
     * Send the SIP register message for a given profile
     * @param p interop profile struct
     * @return true if succeeded in sending
     */
    public bool RegisterProfile(InteropProfile p)
    {
        // Needs a created engine. Unlike RemoveProfile and UnregisterProfile, this has no null
        // guard.
        return _engine.RegisterProfile(p);
    }
    /**
     * Remove a profile from the SIP profile set.
     * @param p profile ID
     */
    public void RemoveProfile(int p)
    {
        _engine?.RemoveProfile(p);
    }
    public void ReRegisterProfile(int p)
    {
        _engine?.ReRegisterProfile(p);
    }
    public void UnregisterProfile(int p)
    {
        _engine?.UnregisterProfile(p);
    }
    /**
     * Set the current outgoing operating profile ID
     * @param p profile ID
     */
    public void SetOutgoingProfile(int p)
    {
        _engine?.SetOutgoingProfile(p);
    }
    /**
     * Send an un-registration, optionally de-register from the engine and remove.
     * @param p profile ID
     * @param stopregister whethere to remove
     */
    public void UnregisterTerminateProfile(int p, bool stopregister)
    {
        // stopregister also removes the profile from the engine after the un-registration is sent.
        _engine?.UnregisterTerminateProfile(p, stopregister);
    }
    /**
     * Send a call-level DTMF event
     * @param callId the call
     * @param dtmfch DTMF character
     * @param mode DTMF mode
     */
    public void SendInCallDTMF(int callId, int dtmfch, int mode)
    {
        _engine?.SendInCallDTMF(callId, dtmfch, mode);
    }
    public void StopDtmfChar(int callId)
    {
        _engine?.StopDtmfChar(callId);
    }
    /**
     * Start the SIP connection, setting the callbacks required for notifications
     * @param timefunc timer callback for internal events
     * @param registercallbacks callbacks for registration state changes
     * @param textfunc callbacks for messaging events
     * @param msgCallbacks callbacks for message events
     * @param notifyfunc callbacks for SUBSCRIBE events
     * @return true if all the callbacks were activated
     */
    public bool StartConnection(ResipTimerDelegate timefunc, Callbacks registercallbacks, IncomingTextDelegate textfunc, MessageCallbacks msgCallbacks, IncomingNotifyDelegate notifyfunc)
    {
        // Needs a created engine, so a missing engine shows up as an exception and not as false.
        return _engine.StartConnection(timefunc, registercallbacks, textfunc, msgCallbacks, notifyfunc);
    }
    /**
     * Break the SIP connection
     */
    public void StopSIPConnection()
    {
        _engine?.StopSIPConnection();
    }
    public bool MakeNativeOutgoingCall(string dest, int callId, bool useVideo)
    {
        // Needs a created engine.
        return _engine.MakeNativeOutgoingCall(dest, callId, useVideo);
    }
    public void SetCallControlCallbacks(CallCallbacks callcontrolCallbacks)
    {
        _engine?.SetCallControlCallbacks(callcontrolCallbacks);
    }
    // Hang up the specified call
    public void EndCall(int callId)
    {
        // Traces the hang-up path on the console even when no engine exists.
        Console.WriteLine($"[DEBUG-HANGUP] SipControl.EndCall callId={callId}");
        _engine?.EndCall(callId);
    }
    public void RefreshCall(int callId)
    {
        _engine?.RefreshCall(callId);
    }
    public void TerminateConnections()
    {
        Console.WriteLine("[DEBUG-HANGUP] SipControl.TerminateConnections");
        _engine?.TerminateConnections();
    }
    public void RemoveTransports(InteropSettings s)
    {
        _engine?.RemoveTransports(s);
    }
    public void AddTransports()
    {
        _engine?.AddTransports();
    }
    public void HandleIpChange()
    {
        _engine?.HandleIpChange();
    }
    public string GetAccountContact(int profileId)
    {
        // Returns an empty string when no engine exists, so callers never get null.
        return _engine?.GetAccountContact(profileId) ?? string.Empty;
    }
    public void SendStaleContactUnreg(int profileId, string oldContactUri)
    {
        _engine?.SendStaleContactUnreg(profileId, oldContactUri);
    }
    /**
     * Request information from the SIP stack
     * @param param stack query number
     * @return result
     */
    public int QuerySipStack(int param)
    {
        // Needs a created engine.
        return _engine.QuerySipStack(param);
    }
    // Cancel an outgoing call that has not yet been answered
    public void CancelCall(int callId)
    {
        Console.WriteLine($"[DEBUG-HANGUP] SipControl.CancelCall callId={callId}");
        _engine?.CancelCall(callId);
    }
    /**
     * Send a provisional response to the caller for an incoming call
     * @param callid
     * @param useVideo
     */
    public void SendProvisionalResponse(int callId, bool useVideo)
    {
        _engine?.SendProvisionalResponse(callId, useVideo);
    }
    /**
     * Send an instant messaging message
     * @param destAddress destination SIP URI
     * @param profId profile ID
     * @param text the message
     * @return a message ID
     */
    public long SendSMSMessage(string destAddress, int profId, string text, string? contentType = null)
    {
        // Needs a created engine. A null contentType is passed on to the engine as is.
        return _engine.SendSMSMessage(destAddress, profId, text, contentType);
    }
    /**
     * Put the call on hold
     * @param callId internally generated call ID
     */
    public void HoldCall(int callId)
    {
        _engine?.HoldCall(callId);
    }
    /**
     * Check the rate at which incoming frames are received
     * @param callId internally generated call ID
     * @param stats video statistics structure
     */
    public void CheckRenderRate(int callId, ref InteropVideoStats stats)
    {
        _engine?.CheckRenderRate(callId, ref stats);
    }
    /**
     * Get the current call networking statistics
     * @param callId internally generated call id
     * @param stats networking statistics structure
     */
    public void GetCallStats(int callId, ref InteropCallStats stats)
    {
        _engine?.GetCallStats(callId, ref stats);
    }
    /**
     * Set the current quality profile for video 
     * @param quality
     */
    public void SetVideoQuality(int quality)
    {
        _engine?.SetVideoQuality(quality);
    }
    /**
     * Set the video resolution
     * @param width
     * @param height
     */
    public void SetVideoResolution(int width, int height)
    {
        _engine?.SetVideoResolution(width, height);
    }
    /**
     * Query the resolutions supported by a camera device
     */
    public int GetCameraSupportedResolutions(int devId, int maxCount, int[] outW, int[] outH)
    {
        // With no engine, 0 is returned and outW and outH are left untouched.
        return _engine?.GetCameraSupportedResolutions(devId, maxCount, outW, outH) ?? 0;
    }
    /**
     * Add a new outgoing video stream to an existing call
     * @param callId internally generated call ID
     */
    public void AddVideo(int callId)
    {
        _engine?.AddVideo(callId);
    }
    /**
     * Remove an outgoing video stream from a currently connected call
     * @param callId internally generated call ID
     */
    public void RemoveVideo(int callId)
    {
        _engine?.RemoveVideo(callId);
    }
    /**
     * Start or stop sending video while keeping the call open
     * @param send whether to enable or disable video
     * @param callId internally generated call ID
     */
    public void SendVideoForCall(bool send, int callId)
    {
        _engine?.SendVideoForCall(send, callId);
    }
    /**
     * Take a call off hold
     * @param callId internally generated call ID
     */
    public void UnHoldCall(int callId)
    {
        _engine?.UnHoldCall(callId);
    }
    /**
     * Attempt to bridge a group conference
     *  @param callId the internally generated call ID of the Group call
     */
    public void MergeCall(int callId)
    {
        _engine?.MergeCall(callId);
    }
    /**
     * Attempt to split the current group conference to revert to individual calls to each remote party
     *  @param callId the internally generated call ID of the Group call
     */
    public void SplitCall(int callId)
    {
        _engine?.SplitCall(callId);
    }
    /**
     * Answer and accept an incoming call
     * @param callId the internally generated call ID of the incoming call
     * @param acceptVideo whether to start out with video or audio-only
     */
    public void AnswerCall(int callId, bool acceptVideo)
    {
        _engine?.AnswerCall(callId, acceptVideo);
    }
    /**
     * Forward an incoming call to a third party.
    */
    public void ForwardCall(string destAddr, int callId)
    {
        _engine?.ForwardCall(destAddr, callId);
    }
    /**
     * Reject and decline an incoming call
     * @param callId the internally generated call ID of the incoming call
     */
    public void DeclineCall(int callId)
    {
        _engine?.DeclineCall(callId);
    }
    /**
     * Mute/Unmute the microphone of a call
     * @param mute
     * @param callId the internally generated call ID
     */
    public void MuteCall(bool mute, int callId)
    {
        _engine?.MuteCall(mute, callId);
    }
    /**
     * Set the remote window renderer.
     * @param callId internal call ID for which call 
     * @param remotewindow rendering context
     * @param width (initial) rendering width in pixels
     * @param height (initial) render height in pixels
     * @param buttonswindow controls context
     * @param localwindow rendering context for Local (outbound) video
     */
    public virtual void SetRemoteRenderer(int callId, nint remotewindow, int width, int height, nint buttonswindow, nint localwindow, VideoResizeDelegate? videoResizeFunc)
    {
        // Virtual so platforms with their own view handling can replace the native renderer setup.
        _engine?.SetRemoteRenderer(callId, remotewindow, width, height, buttonswindow, localwindow, videoResizeFunc);
    }
    /// <summary>
    /// No-op in the base class.
    /// </summary>
    public virtual void RemoveMobileRenderView(int callId, nint remotewindow)
    { }
    public void SetOverlayIcon(nint window, OverlayIconType icon, string description)
    { _engine?.SetOverlayIcon(window, icon, description); }

    /**
     * Set the local window renderer.
     * @param callId internal call ID for which call
     * @param localwindow rendering context
     * @param width (initial) rendering width in pixels
     * @param height (initial) render height in pixels
     * @param buttonswindow controls context
     */
    public virtual void SetLocalRenderer(int callId, nint localwindow, int width, int height, nint buttonswindow, VideoResizeDelegate? videoResizeFunc)
    {
        // Virtual for the same reason as SetRemoteRenderer.
        _engine?.SetLocalRenderer(callId, localwindow, width, height, buttonswindow, videoResizeFunc);
    }
    /**
     * Create the native video window for a call.
     * @param callId internal call ID
     * @param btnCallback callback for button clicks (buttonId)
     */
    public void CreateNativeVideoWindow(int callId, VideoButtonDelegate? btnCallback, VideoWindowClosedDelegate? closedCallback, string? callerName = null)
    {
        _engine?.CreateNativeVideoWindow(callId, btnCallback, closedCallback, callerName);
    }
    /**
     * Destroy the native video window for a call.
     * @param callId internal call ID
     */
    public void DestroyNativeVideoWindow(int callId)
    {
        _engine?.DestroyNativeVideoWindow(callId);
    }
    public void CloseNativeVideoWindow(int callId)
    {
        _engine?.CloseNativeVideoWindow(callId);
    }
    /**
     * Update native video window mute state.
     * @param callId internal call ID
     * @param muted whether audio is muted
     */
    public void UpdateVideoMuteState(int callId, bool muted)
    {
        _engine?.UpdateVideoMuteState(callId, muted);
    }
    public void UpdateVideoPauseState(int callId, bool paused)
    {
        _engine?.UpdateVideoPauseState(callId, paused);
    }
    public void UpdateVideoEnabledState(int callId, bool enabled)
    {
        _engine?.UpdateVideoEnabledState(callId, enabled);
    }
    public void UpdateVideoSendState(int callId, bool sending)
    {
        _engine?.UpdateVideoSendState(callId, sending);
    }
    /**
     * Record the call into a desired file.
     * @param file destination file path
     * @param callId internal call ID
     */
    public void StartCallRecording(string file, int callId)
    {
        _engine?.StartCallRecording(file, callId);
    }
    public void StopRecording(int callId, bool endcall)
    {
        _engine?.StopRecording(callId, endcall);
    }
    public void EndRecording(int callId)
    {
        _engine?.EndRecording(callId);
    }

    public void ReferCall(string dest, int callId, bool attended, int alternate)
    {
        // Needs a created engine; calling this without one throws.
        _engine.ReferCall(dest, callId, attended, alternate);
    }

    public virtual void SendPushConnect(int profId, string callId, string pushuri, string? pushToken = null)
    {
        // A null push token is sent as an empty string, so the engine always receives a string.
        _engine?.SendPushConnect(profId, callId, pushuri, pushToken ?? "");
    }

    // ------------------------------------------------------------------
    // XMPP instant-messaging methods
    // ------------------------------------------------------------------

    public bool XmppSetCallbacks(XmppCallbacks callbacks)
    {
        // With no engine, setting the callbacks reports false.
        return _engine?.XmppSetCallbacks(callbacks) ?? false;
    }
    public bool XmppAddProfile(InteropXmppProfile profile)
    {
        // With no engine, the profile is not added and the result is false.
        return _engine?.XmppAddProfile(profile) ?? false;
    }
    public void XmppRemoveProfile(int profileId)
    {
        _engine?.XmppRemoveProfile(profileId);
    }
    public bool XmppConnect(int profileId)
    {
        // With no engine, connecting reports false.
        return _engine?.XmppConnect(profileId) ?? false;
    }
    public void XmppDisconnect(int profileId)
    {
        _engine?.XmppDisconnect(profileId);
    }
    public void XmppDisconnectAll()
    {
        _engine?.XmppDisconnectAll();
    }
    public void ProcessXmppStack()
    {
        // Safe to poll when no engine exists.
        _engine?.ProcessXmppStack();
    }
    public long XmppSendMessage(int profileId, string jid, string body)
    {
        // Returns -1 as the message ID when no engine exists.
        return _engine?.XmppSendMessage(profileId, jid, body) ?? -1;
    }
    public long XmppSendMessage2(int profileId, string jid, string body, out string stanzaId)
    {
        // The out value must be assigned before the early return, so it is set to an empty string
        // alongside the -1 result.
        if (_engine == null) { stanzaId = string.Empty; return -1; }
        return _engine.XmppSendMessage2(profileId, jid, body, out stanzaId);
    }
    public void XmppSendChatState(int profileId, string jid, int state)
    {
        _engine?.XmppSendChatState(profileId, jid, state);
    }
    public void XmppPublishPresence(int profileId, int show, string status)
    {
        _engine?.XmppPublishPresence(profileId, show, status);
    }
    public void XmppSubscribePresence(int profileId, string jid, bool subscribe)
    {
        _engine?.XmppSubscribePresence(profileId, jid, subscribe);
    }
    public void XmppRequestRoster(int profileId)
    {
        _engine?.XmppRequestRoster(profileId);
    }
    public void XmppAddContact(int profileId, string jid, string name, string group)
    {
        _engine?.XmppAddContact(profileId, jid, name, group);
    }
    public void XmppRemoveContact(int profileId, string jid)
    {
        _engine?.XmppRemoveContact(profileId, jid);
    }
    public void XmppJoinRoom(int profileId, string roomJid, string nick)
    {
        _engine?.XmppJoinRoom(profileId, roomJid, nick);
    }
    public void XmppLeaveRoom(int profileId, string roomJid)
    {
        _engine?.XmppLeaveRoom(profileId, roomJid);
    }
    public long XmppSendGroupMessage(int profileId, string roomJid, string body)
    {
        // Returns -1 as the message ID when no engine exists.
        return _engine?.XmppSendGroupMessage(profileId, roomJid, body) ?? -1;
    }
    public long XmppSendGroupMessage2(int profileId, string roomJid, string body, out string stanzaId)
    {
        // Same no-engine handling as XmppSendMessage2: an empty stanza ID and -1.
        if (_engine == null) { stanzaId = string.Empty; return -1; }
        return _engine.XmppSendGroupMessage2(profileId, roomJid, body, out stanzaId);
    }
    public void XmppDiscoverRooms(int profileId, string server)
    {
        _engine?.XmppDiscoverRooms(profileId, server);
    }
    public void XmppConfigureRoom(int profileId, string roomJid, string roomName, string description, bool persistent, bool isPublic, bool membersOnly)
    {
        _engine?.XmppConfigureRoom(profileId, roomJid, roomName, description, persistent, isPublic, membersOnly);
    }
    public void XmppInviteToRoom(int profileId, string roomJid, string inviteeJid, string reason)
    {
        _engine?.XmppInviteToRoom(profileId, roomJid, inviteeJid, reason);
    }
    public void XmppKickFromRoom(int profileId, string roomJid, string nick, string reason)
    {
        _engine?.XmppKickFromRoom(profileId, roomJid, nick, reason);
    }
    public void XmppSetRoomSubject(int profileId, string roomJid, string subject)
    {
        _engine?.XmppSetRoomSubject(profileId, roomJid, subject);
    }
    public void XmppDestroyRoom(int profileId, string roomJid, string reason)
    {
        _engine?.XmppDestroyRoom(profileId, roomJid, reason);
    }
    public void XmppQueryJoinedRooms(int profileId)
    {
        _engine?.XmppQueryJoinedRooms(profileId);
    }
    public void XmppSendChatMarker(int profileId, string jid, string messageId, int markerType)
    {
        _engine?.XmppSendChatMarker(profileId, jid, messageId, markerType);
    }
    public void XmppEnableCarbons(int profileId)
    {
        _engine?.XmppEnableCarbons(profileId);
    }
    public void XmppEnablePush(int profileId, string pushServerJid, string node, string secret)
    {
        _engine?.XmppEnablePush(profileId, pushServerJid, node, secret);
    }
    public void XmppDisablePush(int profileId, string pushServerJid, string node)
    {
        _engine?.XmppDisablePush(profileId, pushServerJid, node);
    }
    public void XmppQueryMam(int profileId, string jid, string since, bool isGroupChat = false)
    {
        _engine?.XmppQueryMam(profileId, jid, since, isGroupChat);
    }
    public void XmppRequestUploadSlot(int profileId, string filename, long fileSize, string contentType)
    {
        _engine?.XmppRequestUploadSlot(profileId, filename, fileSize, contentType);
    }
    public void XmppRequestVcard(int profileId, string jid)
    {
        _engine?.XmppRequestVcard(profileId, jid);
    }
    public void XmppRespondSubscription(int profileId, string jid, bool accept)
    {
        _engine?.XmppRespondSubscription(profileId, jid, accept);
    }
    public void XmppSendMessageReaction(int profileId, string jid, string messageId, string emojis)
    {
        _engine?.XmppSendMessageReaction(profileId, jid, messageId, emojis);
    }
    public void XmppAcceptFileTransfer(int profileId, string sid)
    {
        _engine?.XmppAcceptFileTransfer(profileId, sid);
    }
    public void XmppRejectFileTransfer(int profileId, string sid)
    {
        _engine?.XmppRejectFileTransfer(profileId, sid);
    }
}
