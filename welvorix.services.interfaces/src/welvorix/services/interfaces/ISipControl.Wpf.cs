/*
 * Contract for the native SIP and media engine. It covers media device enumeration and selection,
 * with macOS and Windows info overloads, and engine and connection lifetime. It also covers
 * profile registration, call control by int call id, video renderers addressed by nint window
 * handles, DTMF, messaging and call recording. Native callbacks are handed in as delegates and
 * callback structures when the engine, connection and media module are created.
 */
using System;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface ISipControl
    {
        void SetPlayoutDevice(MacOSDeviceInfo info, string deviceId);

        void SetCameraDevice(int quality, MacOSDeviceInfo info, string deviceId);

        void SetRecordingDevice(MacOSDeviceInfo info, string deviceId);

        /// <summary>
        /// Device names come back through ref MacOSDeviceInfo or WindowsDeviceInfo parameters,
        /// filled for the given index.
        /// </summary>
        void CameraDeviceName(int index, ref MacOSDeviceInfo info);

        void PlayoutDeviceName(int index, ref MacOSDeviceInfo info);

        void RecordDeviceName(int index, ref MacOSDeviceInfo info);

        /// <summary>
        /// These index-based overloads sit beside the info-and-deviceId overloads above.
        /// </summary>
        void SetPlayoutDevice(int index);

        void SetCameraDevice(int quality, int index);

        void SetRecordingDevice(int index);

        void InitCodecsFactories();

        void CameraDeviceName(int index, ref WindowsDeviceInfo info);

        void PlayoutDeviceName(int index, ref WindowsDeviceInfo info);

        void RecordDeviceName(int index, ref WindowsDeviceInfo info);

        /// <summary>
        /// Takes a DeviceChangedDelegate, the same type that
        /// IRegistrationControl.GetDeviceChangedDelegate returns.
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
        /// Lifetime pairs: CreateSIPEngine with DestroySIPEngine, StartConnection with
        /// StopSIPConnection, and CreateMediaDeviceModule with DestroyMediaModule.
        /// </summary>
        bool CreateSIPEngine(InteropSettings s, LogSipMessageDelegate logfunc);

        void DestroySIPEngine();

        bool AddProfile(InteropProfile p);

        void RemoveProfile(int p);

        void ProcessSIPStack();

        void SubscribeBusyLamp(InteropProfile p, string aor, bool subscribe);

        /// <summary>
        /// RegisterProfile takes the full InteropProfile, while the unregister and remove calls
        /// take only an int profile id.
        /// </summary>
        bool RegisterProfile(InteropProfile p);

        void UnregisterProfile(int p);

        void SetOutgoingProfile(int p);

        void UnregisterTerminateProfile(int p, bool stopregister);

        /// <summary>
        /// Takes a timer delegate plus the registration, text, message and notify callbacks in one
        /// call.
        /// </summary>
        bool StartConnection(ResipTimerDelegate timefunc, Callbacks registercallbacks,
                                    IncomingTextDelegate textfunc, MessageCallbacks msgCallbacks,
                                    IncomingNotifyDelegate notifyfunc);

        void StopSIPConnection();

        bool MakeNativeOutgoingCall(string dest, int callId, bool useVideo);

        void ReferCall(string dest, int callId, bool attended, int alternate);

        void SetCallControlCallbacks(CallCallbacks callcontrolCallbacks);

        /// <summary>
        /// Renderer setup takes window handles and sizes plus a VideoResizeDelegate.
        /// </summary>
        void SetRemoteRenderer(int callId, nint remotewindow, int width, int height, nint buttonswindow, nint localwindow,
                                VideoResizeDelegate videoResizeFunc);
        void RemoveMobileRenderView(int callId, nint remotewindow);

        void SetLocalRenderer(int callId, nint localwindow, int width, int height, nint buttonswindow,
                                VideoResizeDelegate videoResizeFunc);

        void SetOverlayIcon(IntPtr window, OverlayIconType icon, string description);

        void SetTestLocalRenderer(nint localwindow, int width, int height);

        int QuerySipStack(int param);

        void EndCall(int callId);

        void HoldCall(int callId);

        void UnHoldCall(int callId);

        void ToggleMobileCamera();

        void AddVideo(int callId);

        void RemoveVideo(int callId);

        /// <summary>
        /// stats is passed by ref for the implementation to fill.
        /// </summary>
        void CheckRenderRate(int callId, ref InteropVideoStats stats);

        void SendVideoForCall(bool send, int callId);

        void AnswerCall(int callId, bool acceptVideo);

        void ForwardCall(string destAddr, int callId);

        void DeclineCall(int callId);

        void CancelCall(int callId);

        void MuteCall(bool mute, int callId);

        void SendProvisionalResponse(int callId, bool useVideo);

        void MergeCall(int callId);

        void SplitCall(int callId);

        void SendPushConnect(int profId, string callId, string pushuri);

        /// <summary>
        /// Returns a long; IRegistrationControl.SendSimpleMessage takes the same parameter types.
        /// </summary>
        long SendSMSMessage(string destAddress, int profId, string text);

        /// <summary>
        /// Recording starts with a file name and a call id. StopRecording adds an endcall flag, and
        /// EndRecording takes only the id.
        /// </summary>
        void StartCallRecording(string file, int callId);

        void StopRecording(int callId, bool endcall);

        void EndRecording(int callId);
    }
}
