/*
 * Owns one native SIP engine handle, made by SipEngineNative.CreateEngine from the media core and
 * device module handles. Each engine operation is a method that passes that handle first. The
 * handle is set once in the constructor and only Dispose() clears it, so every method called after
 * Dispose() passes IntPtr.Zero to native code. Arguments and results pass through unchanged, apart
 * from an int cast for the overlay icon and splitting VideoSize into width and height.
 */
using System;
using WelvoRix.Core;

namespace WelvoRix.Business;

public class SipEngine : IDisposable
{
    /// <summary>
    /// The handle is IntPtr.Zero before the constructor assigns it and after Dispose(); the
    /// Dispose() guard relies on this to destroy the engine only once.
    /// </summary>
    private IntPtr handle = IntPtr.Zero;

    /// <summary>
    /// This Dispose path calls DestroyEngine on the handle, which is not cleared afterwards. A
    /// second call passes the same handle again, so callers need to dispose only once.
    /// </summary>
    protected virtual void Dispose(Boolean disposing)
    {
        SipEngineNative.DestroyEngine(handle);
    }

    /// <summary>
    /// The raw pointer is returned unchecked, so after Dispose() callers get IntPtr.Zero.
    /// </summary>
    public IntPtr Handle()
    {
        return handle;
    }
    
    public void Dispose()
    {
        // The zero check and the reset make a repeated Dispose() destroy the engine once; the
        // virtual Dispose(bool) is not called from this path.
        if (handle != IntPtr.Zero)
        {
            SipEngineNative.DestroyEngine(handle);
            handle = IntPtr.Zero;
        }
        GC.SuppressFinalize(this);
    }

    public SipEngine(InteropSettings s, MediaCore mediacore, MediaDeviceModule deviceModule, LogSipMessageDelegate logfunc)
    {
        // Handle() is called on mediacore and deviceModule, so either being null throws before any
        // native call.
        handle = SipEngineNative.CreateEngine(mediacore.Handle(), deviceModule.Handle(), logfunc, s);
    }
    
    public bool AddProfile(InteropProfile p)
    {
        return SipEngineNative.AddProfile(handle, p);
    }

    public void ProcessSIPStack()
    {
        SipEngineNative.ProcessSIPStack(handle);
    }

    public void SubscribeBusyLamp(InteropProfile p, string aor, bool subscribe)
    {
        SipEngineNative.SubscribeBusyLamp(handle, p, aor, subscribe);
    }
    
    public void SetNewVideoSize(VideoSize size)
    {
        // VideoSize is split into its Width and Height for ResizeRenderView.
        SipEngineNative.ResizeRenderView(handle, size.Width, size.Height);
    }
    
    public bool RegisterProfile(InteropProfile p)
    {
        return SipEngineNative.RegisterProfile(handle, p);    
    }

    public void RemoveProfile(int p)
    {
        SipEngineNative.RemoveProfile(handle, p);
    }
    
    public void UnregisterProfile(int p)
    {
        SipEngineNative.UnregisterProfile(handle, p);    
    }

    public void SetOutgoingProfile(int p)
    {
        SipEngineNative.SetOutgoingProfile(handle, p);    
    }
    
    public void UnregisterTerminateProfile(int p, bool stopregister)
    {
        SipEngineNative.UnregisterTerminateProfile(handle, p, stopregister);
    }

    public bool StartConnection(ResipTimerDelegate timefunc, WelvoRix.Core.Callbacks registercallbacks, IncomingTextDelegate textfunc, MessageCallbacks msgCallbacks, IncomingNotifyDelegate notifyfunc)
    {
        return SipEngineNative.StartConnection(handle, timefunc, registercallbacks, textfunc, msgCallbacks, notifyfunc);
    }

    public void StopSIPConnection()
    {
        SipEngineNative.StopSIPConnection(handle);
    }

    public long SendSMSMessage(string destAddress, int profId, string text)
    {
        return SipEngineNative.SendSMSMessage(handle, destAddress, profId, text);    
    }

    public void SetCallControlCallbacks(CallCallbacks callcontrolCallbacks)
    {
        // The native entry point is SetCallingCallbacks. Other wrappers also differ in name from
        // their native call: SendInCallDTMF maps to SendDtmfChar, StopDtmfChar to StopDtmf,
        // StopRecording to StopCallRecording, EndRecording to EndCallRecording and SetOverlayIcon
        // to SetTaskbarOverlayIcon.
        SipEngineNative.SetCallingCallbacks(handle, callcontrolCallbacks);    
    }

    public bool MakeNativeOutgoingCall(string dest, int callId, bool useVideo)
    {
        return  SipEngineNative.MakeNativeOutgoingCall(handle, dest, callId, useVideo);
    }

    public void EndCall(int callId)
    {
        SipEngineNative.EndCall(handle, callId);
    }

    public int QuerySipStack(int param)
    {
        return SipEngineNative.QuerySipStack(handle, param);
    }

    public void CancelCall(int callId)
    {
        SipEngineNative.CancelCall(handle, callId);
    }

    public void SendProvisionalResponse(int callId, bool useVideo)
    {
        SipEngineNative.SendProvisionalResponse(handle, callId, useVideo);
    }

    public void MergeCall(int callId)
    {
        SipEngineNative.MergeCall(handle, callId);
    }

    public void SplitCall(int callId)
    {
        SipEngineNative.SplitCall(handle, callId);
    }

    public void AddVideo(int callId)
    {
        SipEngineNative.AddVideo(handle, callId);
    }
    
    public void RemoveVideo(int callId)
    {
        SipEngineNative.RemoveVideo(handle, callId);
    }
    
    public void SendVideoForCall(bool send, int callId)
    {      
        SipEngineNative.SendVideoForCall(handle, send, callId);
    }
    
    public void CheckRenderRate(int callId, ref InteropVideoStats stats)
    {
        // stats is passed by ref, so the native side can write its results into the caller's
        // struct.
        SipEngineNative.CheckRenderRate(handle, callId, ref stats);
    }
    
    public void HoldCall(int callId)
    {
        SipEngineNative.HoldCall(handle, callId);
    }

    public void UnHoldCall(int callId)
    {
        SipEngineNative.UnHoldCall(handle, callId);
    }

    public void AnswerCall(int callId, bool acceptVideo)
    {
        SipEngineNative.AnswerCall(handle, callId, acceptVideo);
    }

    public void ForwardCall(string destAddr, int callId)
    {
        SipEngineNative.ForwardCall(handle, destAddr, callId);
    }

    public void DeclineCall(int callId)
    {
        SipEngineNative.DeclineCall(handle, callId);
    }

    public void MuteCall(bool mute, int callId)
    {
        SipEngineNative.MuteCall(handle, mute, callId);
    }

    public void SendInCallDTMF(int callId, int dtmfch, int mode)
    {
        SipEngineNative.SendDtmfChar(handle, callId, dtmfch, mode);
    }

    public void StopDtmfChar(int callId)
    {
        SipEngineNative.StopDtmf(handle, callId);
    }

    public void SetOverlayIcon(IntPtr window, OverlayIconType icon, string description)
    {
        // Native code receives the underlying int of the OverlayIconType member, so both sides
        // must number the icons the same way.
        SipEngineNative.SetTaskbarOverlayIcon(handle, window, (int)icon, description); 
    }
    
    public void SetRemoteRenderer(int callId, IntPtr remotewindow, int width, int height, IntPtr buttonswindow, IntPtr localwindow, VideoResizeDelegate videoResizeFunc)
    {
        SipEngineNative.SetRemoteRenderer(handle, callId, remotewindow, width, height, buttonswindow, localwindow, videoResizeFunc);
    }

    public void SetLocalRenderer(int callId, IntPtr localwindow, int width, int height, IntPtr buttonswindow, VideoResizeDelegate videoResizeFunc)
    {
        SipEngineNative.SetLocalRenderer(handle, callId, localwindow, width, height, buttonswindow, videoResizeFunc);    
    }

    public void StartCallRecording(string file, int callId)
    {
        SipEngineNative.StartCallRecording(handle, file, callId); 
    }

    public void StopRecording(int callId, bool endcall)
    {
        // endcall passes through unchanged; ending a recording without this flag goes through the
        // separate EndCallRecording entry point.
        SipEngineNative.StopCallRecording(handle, callId, endcall);
    }

    public void EndRecording(int callId)
    {
        SipEngineNative.EndCallRecording(handle, callId);    
    }
    
    public void ReferCall(string dest, int callId, bool attended, int alternate)
    {
        SipEngineNative.ReferCall(handle, dest, callId, attended, alternate);    
    }

    public void SendPushConnect(int profId, string callId, string pushuri)
    {
        SipEngineNative.SendPushConnect(handle, profId, callId, pushuri);    
    }
}
