/*
 * Maps the ISipControl interface onto one media core, one media device module and one SIP engine,
 * each made and torn down by explicit Create and Destroy calls. The required order is
 * CreateMediaCore, or CreateMediaDeviceModule, which makes the core when it is missing, and then
 * CreateSIPEngine, because the engine constructor reads the handles of both. Most call and profile
 * methods forward to the engine and do nothing when no engine exists, while a few call it
 * unguarded and throw NullReferenceException instead. The virtual members with empty bodies do
 * nothing here and can be overridden by a subclass.
 */
using System;
using Avalonia.Platform;
using Avalonia.Threading;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using AccountInfo = WelvoRix.Core.AccountInfo;
using Registration = WelvoRix.Core.Events.Registration;


namespace WelvoRix.Business;

public class SipControl : ISipControl
{
    /// <summary>
    /// These fields are protected, so subclasses use the same native objects; each is null until
    /// its Create method runs and again after its Destroy method.
    /// </summary>
    protected MediaCore _mediaCore;
    protected SipEngine _engine;
    protected MediaDeviceModule _deviceModule;
    
    public SipControl()
    {
    }
    
    /// <summary>
    /// Empty virtual bodies mean these calls have no effect on this class, and the device-name
    /// methods leave the ref info as the caller passed it.
    /// </summary>
    public virtual void InitCodecsFactories() {}
    
    public virtual void ToggleMobileCamera() {}

    public virtual void SetPlayoutDevice(MacOSDeviceInfo info, string deviceId){}
    
    public virtual void SetCameraDevice(int quality, MacOSDeviceInfo info, string deviceId){}

    public virtual void SetRecordingDevice(MacOSDeviceInfo info, string deviceId){}
    
    public virtual void CameraDeviceName(int index, ref MacOSDeviceInfo info){}

    public virtual void PlayoutDeviceName(int index, ref MacOSDeviceInfo info){}

    public virtual void RecordDeviceName(int index, ref MacOSDeviceInfo info){}
    
    public virtual void SetPlayoutDevice(int index){}

    public virtual void SetRecordingDevice(int index){}

    public virtual void SetCameraDevice(int quality, int index){}

    public virtual void CameraDeviceName(int index, ref WindowsDeviceInfo info){}

    public virtual void PlayoutDeviceName(int index, ref WindowsDeviceInfo info){}

    public virtual void RecordDeviceName(int index, ref WindowsDeviceInfo info){}
    
    public virtual void SetNewVideoSize(VideoSize size){}
    
    // new convergence methods
    public bool CreateMediaCore()
    {
        // new either returns an instance or throws, so this returns true or throws.
        _mediaCore = new MediaCore();
        return _mediaCore != null ? true : false;
    }

    public void DestroyMediaCore()
    {
        // There is no null check here, so calling this before CreateMediaCore, or calling it
        // twice, throws NullReferenceException.
        _mediaCore.Dispose();
        _mediaCore = null;
    }
    
    /// <summary>
    /// The engine is built on both handles, so the media core comes first, then the device module
    /// once; later calls keep the first deviceChangedfunc.
    /// </summary>
    public virtual bool CreateMediaDeviceModule(DeviceChangedDelegate deviceChangedfunc)
    {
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

    public void DestroyMediaModule()
    {
        // The same rule as DestroyMediaCore applies: this needs a module from
        // CreateMediaDeviceModule, and a second call throws.
        _deviceModule.Dispose();
        _deviceModule = null;
    }

    public int NumPlayoutDevices()
    {
        // Without a device module the count is 0 instead of an exception, so the counts can be
        // queried before setup.
        return _deviceModule != null ? _deviceModule.NumPlayoutDevices() : 0;
    }

    public int NumCameraDevices()
    {
        return _deviceModule != null ? _deviceModule.NumCameraDevices() : 0;
    }

    public int NumRecordDevices()
    {
        return _deviceModule != null ? _deviceModule.NumRecordDevices() : 0;
    }

    public void SetTestLocalRenderer(IntPtr localwindow, int width, int height)
    {
        // This call has no guard and needs CreateMediaDeviceModule to have run.
        _deviceModule.SetTestLocalRenderer(localwindow, width, height);
    }

    public bool CreateSIPEngine(InteropSettings s, LogSipMessageDelegate logfunc)
    {
        // The SipEngine constructor calls Handle() on both objects, so creating the engine before
        // the media core and device module throws NullReferenceException.
        _engine = new SipEngine(s, _mediaCore, _deviceModule, logfunc );
        return _engine != null ? true : false;
    }

    public void DestroySIPEngine()
    {
        // The guard makes a repeat call, or a call with no engine, do nothing, and the field is
        // cleared after Dispose.
        if (_engine != null)
        {
            _engine.Dispose();
            _engine = null;
        }
    }
    
    public bool AddProfile(InteropProfile p)
    {
        // AddProfile, RegisterProfile, StartConnection, MakeNativeOutgoingCall, QuerySipStack,
        // SendSMSMessage and ReferCall have no null check and need CreateSIPEngine first. Every
        // other engine forwarder skips silently when there is no engine.
        return _engine.AddProfile(p);
    }

    public void ProcessSIPStack()
    {
        // This call does nothing until an engine exists, so a periodic caller can start before
        // CreateSIPEngine.
        if (_engine != null)
            _engine.ProcessSIPStack();
    }

    public void SubscribeBusyLamp( InteropProfile p, string aor, bool subscribe)
    {
        if(_engine != null)
            _engine.SubscribeBusyLamp(p, aor, subscribe);    
    }
    public bool RegisterProfile(InteropProfile p)
    {
        return _engine.RegisterProfile(p);   
    }

    public void RemoveProfile(int p)
    {
        if(_engine != null)
            _engine.RemoveProfile(p);
    }
    
    public void UnregisterProfile(int p)
    {
        if(_engine != null)
            _engine.UnregisterProfile(p);    
    }

    public void SetOutgoingProfile(int p)
    {
        if(_engine != null)
            _engine.SetOutgoingProfile(p);    
    }
    
    public void UnregisterTerminateProfile(int p, bool stopregister)
    {
        if(_engine != null)
            _engine.UnregisterTerminateProfile(p, stopregister);
    }

    public void SendInCallDTMF(int callId, int dtmfch, int mode)
    {
        if(_engine != null)
            _engine.SendInCallDTMF(callId, dtmfch, mode);
    }

    public void StopDtmfChar(int callId)
    {
        if(_engine != null)
            _engine.StopDtmfChar(callId);
         
    }

    public bool StartConnection(ResipTimerDelegate timefunc, WelvoRix.Core.Callbacks registercallbacks, IncomingTextDelegate textfunc, MessageCallbacks msgCallbacks, IncomingNotifyDelegate notifyfunc)
    {
        return _engine.StartConnection(timefunc, registercallbacks, textfunc, msgCallbacks, notifyfunc);
    }

    public void StopSIPConnection()
    {
        if(_engine != null)
            _engine.StopSIPConnection();
    }

    public bool MakeNativeOutgoingCall(string dest, int callId, bool useVideo)
    {
       return _engine.MakeNativeOutgoingCall(dest, callId, useVideo);    
    }

    public void SetCallControlCallbacks(CallCallbacks callcontrolCallbacks)
    { 
        if (_engine != null)
            _engine.SetCallControlCallbacks(callcontrolCallbacks);
        
    }

    public void EndCall(int callId)
    {
        if(_engine != null)
            _engine.EndCall(callId);
    }
    
    public int QuerySipStack(int param)
    {
        return _engine.QuerySipStack(param);
    }

    public void CancelCall(int callId)
    {
        if (_engine != null)
            _engine.CancelCall(callId);
    }

    public void SendProvisionalResponse(int callId, bool useVideo)
    {
        if (_engine != null)
            _engine.SendProvisionalResponse(callId, useVideo);
    }

    public long SendSMSMessage(string destAddress, int profId, string text)
    {
        return _engine.SendSMSMessage(destAddress, profId, text);    
    }

    public void HoldCall(int callId)
    {
        if (_engine != null)
            _engine.HoldCall(callId);
    }

    /// <summary>
    /// Without an engine, stats is left exactly as the caller passed it.
    /// </summary>
    public void CheckRenderRate(int callId, ref InteropVideoStats stats)
    {
        if(_engine!=null)
            _engine.CheckRenderRate(callId, ref stats);
    }
    
    public void AddVideo(int callId)
    {
        if (_engine != null)
            _engine.AddVideo(callId);
    }

    public void RemoveVideo(int callId)
    {
        if (_engine != null)
            _engine.RemoveVideo(callId);
    }

    public void SendVideoForCall(bool send, int callId)
    {
        if (_engine != null)
            _engine.SendVideoForCall(send, callId);
    }

    public void UnHoldCall(int callId)
    {
        if (_engine != null)
            _engine.UnHoldCall(callId);
    }

    public void MergeCall(int callId)
    {
        if (_engine != null)
            _engine.MergeCall(callId);
    }

    public void SplitCall(int callId)
    {
        if (_engine != null)
            _engine.SplitCall(callId);
    }

    public void AnswerCall(int callId, bool acceptVideo)
    {
        if (_engine != null)
            _engine.AnswerCall(callId, acceptVideo);
    }

    public void ForwardCall(string destAddr, int callId)
    {
        if (_engine != null)
            _engine.ForwardCall(destAddr, callId);
    }

    public void DeclineCall(int callId)
    {
        if (_engine != null)
            _engine.DeclineCall(callId);
    }

    public void MuteCall(bool mute, int callId)
    {
        if (_engine != null)
            _engine.MuteCall(mute, callId);
    }

    /// <summary>
    /// The base forwards every argument unchanged, and a subclass may replace this.
    /// </summary>
    public virtual void  SetRemoteRenderer(int callId, IntPtr remotewindow, int width, int height, IntPtr buttonswindow,
        IntPtr localwindow, VideoResizeDelegate videoResizeFunc)
    {
        if (_engine != null)
            _engine.SetRemoteRenderer(callId, remotewindow, width, height, buttonswindow, localwindow, videoResizeFunc);
    }

    /// <summary>
    /// The base body is empty, so removing a mobile render view has no effect here.
    /// </summary>
    public virtual void RemoveMobileRenderView(int callId, IntPtr remotewindow)
    {
    }

    public void SetOverlayIcon(IntPtr window, OverlayIconType icon, string description)
    {
        if (_engine != null)
            _engine.SetOverlayIcon(window, icon, description);
    }
    
    public virtual void SetLocalRenderer(int callId, IntPtr localwindow, int width, int height, IntPtr buttonswindow,
        VideoResizeDelegate videoResizeFunc)
    {
        if (_engine != null)
            _engine.SetLocalRenderer(callId, localwindow, width, height, buttonswindow, videoResizeFunc);
    }

    public void StartCallRecording(string file, int callId)
    {
        if(_engine!=null)
            _engine.StartCallRecording(file, callId);
    }

    public void StopRecording(int callId, bool endcall)
    {
        if(_engine!=null)
            _engine.StopRecording(callId, endcall); 
    }
    
    public void EndRecording(int callId)
    {
        if(_engine!=null)
            _engine.EndRecording(callId); 
    }

    public void ReferCall(string dest, int callId, bool attended, int alternate)
    {
        _engine.ReferCall(dest, callId, attended, alternate);    
    }

    /// <summary>
    /// This method is virtual and guarded, so without an engine the push connect is silently
    /// dropped.
    /// </summary>
    public virtual void SendPushConnect(int profId, string callId, string pushuri)
    {
        if(_engine!=null)
            _engine.SendPushConnect(profId, callId, pushuri);    
    }
}
