/*
 * Central call-control contract: it owns the displayed call list, holds its collaborating
 * services, receives call events and native callbacks, and exposes actions for ending, merging,
 * recording and querying calls. Many callbacks take nint values and integer call ids rather than
 * managed objects. The missed call and missed message counters each have an update, a read and a
 * clear member. It also extends IConcurrentMessageHandler.
 */
using welvorix.core;
using Prism.Events;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

namespace welvorix.services.interfaces
{
public interface ICallControl : IConcurrentMessageHandler
{
    void				SetInBackground(bool background);
    bool				GetInBackground();
    void				MoveToPush();
    void				PlayRingtone();
    void				SetConversationManager(Int64 cm);
    void				ProcessEvent(CallMachineEvent ev);
    void				StartTestVideoRender(int callId, TestVideoRenderInfo info);
    void				AddToCallList(CallCollection cc);
    void				RemoveFromCallList(CallCollection cc);

    ISettingsService	SettingsService { get; set; }
    ICallKit			CallManager { get; set; }
    IEventAggregator	EventAggregator { get; set; }
    IRegistrationControl RegistrationControl { get; set; }
    /// <summary>
    /// This is the list of CallCollection groups that the ExtensionMethods lookups, such as
    /// FindItem and RemoveItem, search by call id.
    /// </summary>
    ObservableCollection<CallCollection> CallDisplayList { get; set; }

    void				VideoWindowResize(VideoSize size);
    /// <summary>
    /// Returns a nullable struct, so callers must handle the case where no mode is present.
    /// </summary>
    CallModeDetails?	GetCallMode();
    void				SetCallMode(CallModeDetails mode);
    void				CancelNotifications();
    void				SetAudioDevice();
    void				UpdateVideoState(int callId, bool videostate);
    void				SetVideoDevice();
    void				MergeCalls(int callId);
    void				SplitCalls(int callId);
    void				SetSpeakerOn(bool on);
    /// <summary>
    /// Both stats methods take their struct by ref, so the implementation fills in the caller's own
    /// instance.
    /// </summary>
    void 				CheckRenderRate(int callId, ref InteropVideoStats stats);
    void				GetCallStats(int callId, ref InteropCallStats stats);

    void                NewCallResource(int callId, CallDisplayInfo info, CallCollection referId, INativeLogger logger);
    void                EndCall(int callId);
    void                DeclineCall(int callId);

    void                SetCallControlCallbacks();
    void                VideoResizeCallback(int width, int height);
    /// <summary>
    /// Callbacks from the native layer: parameters named IntPtr are nint values rather than managed
    /// strings, so implementations must convert them before use.
    /// </summary>
    void CallStateChangedAlert(nint IntPtrCalled, nint IntPtrDisp, int s, int callId, int statusCode, bool localring);
    void CallStateChanged(int s, bool videoactive, bool sendingVideo, int callId, int statusCode);
    void ForkedCallReceived(int existingCall, int relatedCall);

	void IncomingCallReceived(nint IntPtrRemoteAor, nint IntPtrRemoteUser, nint IntPtrDisplayName, int profile, int callId, bool push, nint IntPtrCallIdTag, bool useVideo);
	void UpdateCallerId(nint IntPtrRemoteAor, nint IntPtrRemoteUser, nint IntPtrDisplayName, int profile, int callId);
    void ReferReceived(nint IntPtrRemoteAor, nint IntPtrRemoteUser, nint IntPtrDisplayName, int callId, int profile, int origCallId);
    void CodecsSendObserver(nint IntPtrCodec, int callId, int rate);
    void CodecsRecvObserver(nint IntPtrCodec, int callId, int rate);
    void MissedCallNotification(nint callIdTag, int profile);
    void IncomingCallCancelled(nint callIdTag, int profile);
    void ClearMissedCall(nint callIdTag, int profileId);
    void HandleIncomingCall(CallDisplayInfo info);

    void UpdateMissedCallCount();
    int MissedCallCount();
    void ClearMissedCallCount();
    void UpdateMissedMessageCount();
    int MissedMessageCount();
    void ClearMissedMessageCount();
    
    IEnumerable<PersonModel>	MatchPhoneNumber(string number, string aor);
    void                StartCallRecording(int callId);
    void                StopCallRecording(int callId, bool endcall);
}
}
