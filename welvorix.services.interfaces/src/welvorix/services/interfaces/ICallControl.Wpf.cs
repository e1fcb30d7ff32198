/*
 * Contract for call handling. It exposes the settings, call-kit, event aggregator and registration
 * services it works with, and it keeps the CallDisplayList and ConferenceGroupList of
 * CallCollection entries. It receives call events from native code through methods that take raw
 * IntPtr arguments. Call ids are ints throughout, and current or alternate calls are chosen by id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface ICallControl: IConcurrentMessageHandler
    {
        ISettingsService SettingsService { get; set; }

        ICallKit CallManager { get; set; }

        Prism.Events.IEventAggregator EventAggregator { get; set; }

        IRegistrationControl RegistrationControl { get; set; }

        void SetInBackground(bool background);

        bool GetInBackground();

        void MoveToPush();

        void PlayRingtone();

        void SetConversationManager(long cm);

        /// <summary>
        /// The result is nullable, so callers must handle a missing mode before reading its fields.
        /// </summary>
        CallModeDetails? GetCallMode();

        void SetCallMode(CallModeDetails mode);

        void CancelNotifications();

        void ProcessEvent(CallMachineEvent ev);

        void SetAudioDevice();

        void UpdateVideoState(int callId, bool videostate);

        void SetVideoDevice();

        void SetSpeakerOn(bool on);

        void StartTestVideoRender(int callId, TestVideoRenderInfo info);

        /// <summary>
        /// stats is passed by ref so the implementation can fill it in for the given call.
        /// </summary>
        void CheckRenderRate(int callId, ref InteropVideoStats stats);

        /// <summary>
        /// The ExtensionMethods lookups FindItem, FindCollection and RemoveItem operate on
        /// collections of this type.
        /// </summary>
        ObservableCollection<CallCollection> CallDisplayList { get; set; }
        int GetCurrentCallId();
        void SetCurrentCall(int callId);
        int GetAlternateCall(int callId);
        ObservableCollection<CallCollection> ConferenceGroupList { get; }

        void AddToCallList(CallCollection cc);

        void RemoveFromCallList(CallCollection cc);

        void NewCallResource(int callId, CallDisplayInfo info, CallCollection referId, INativeLogger logger);

        void SetCallControlCallbacks();

        void VideoWindowResize(VideoSize size);

        void MergeCalls(int callId);

        void SplitCalls(int callId);

        void VideoResizeCallback(int width, int height);

        /// <summary>
        /// The IntPtr parameters are raw pointers, so implementations must marshal them before use,
        /// as with the other native callbacks below.
        /// </summary>
        void CallStateChangedAlert(IntPtr IntPtrCalled, IntPtr IntPtrDisp, int s, int callId, int statusCode, bool localring);

        void CallStateChanged(int s, bool videoactive, bool sendingVideo, int callId, int statusCode);

        void ForkedCallReceived(int existingCall, int relatedCall);

        void IncomingCallReceived(IntPtr IntPtrRemoteAor, IntPtr IntPtrRemoteUser, IntPtr IntPtrDisplayName, int profile, int callId, bool push, IntPtr IntPtrCallIdTag, bool useVideo);

        void UpdateCallerId(IntPtr IntPtrRemoteAor, IntPtr IntPtrRemoteUser, IntPtr IntPtrDisplayName, int profile, int callId);

        void ReferReceived(IntPtr IntPtrRemoteAor, IntPtr IntPtrRemoteUser, IntPtr IntPtrDisplayName, int callId, int profile, int origCallId);

        void CodecsSendObserver(IntPtr IntPtrCodec, int callId, int rate);

        void CodecsRecvObserver(IntPtr IntPtrCodec, int callId, int rate);

        void MissedCallNotification(IntPtr callIdTag, int profile);

        void ClearMissedCall(IntPtr callIdTag, int profileId);

        void HandleIncomingCall(CallDisplayInfo info);

        /// <summary>
        /// Missed call and missed message counters each have update, read and clear methods.
        /// </summary>
        void UpdateMissedCallCount();

        int MissedCallCount();

        void ClearMissedCallCount();

        void UpdateMissedMessageCount();

        int MissedMessageCount();

        void ClearMissedMessageCount();

        /// <summary>
        /// Same signature as ILookupContact.MatchPhoneNumber.
        /// </summary>
        IEnumerable<PersonModel> MatchPhoneNumber(string number, string aor);

        void StartCallRecording(int callId);

        /// <summary>
        /// Unlike StartCallRecording, stopping also takes an endcall flag.
        /// </summary>
        void StopCallRecording(int callId, bool endcall);
    }
}
