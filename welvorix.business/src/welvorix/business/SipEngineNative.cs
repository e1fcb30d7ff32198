/*
 * Declares the managed entry points into the native library named "engine": SIP engine setup and
 * teardown, account profiles, presence, calls, video windows and recording, plus an XMPP side for
 * messaging, rooms, archives and file transfer. Every declaration uses the Cdecl calling
 * convention. Every method except SetSipLogPath takes a native pointer first, the same width as
 * the nint that CreateEngine returns. Strings cross as null-terminated UTF-8, except in
 * SetSipLogPath and SendStaleContactUnreg, which use the ANSI code page. Bools cross as one byte
 * and delegates as raw function pointers. No checks run here, so every argument reaches native
 * code exactly as the caller passes it.
 */
using System.Runtime.InteropServices;
using welvorix.core;

namespace welvorix.business {

    /// <summary>
    /// Members marked public are still reachable only inside this assembly, because the class
    /// itself is internal.
    /// </summary>
    internal static class SipEngineNative {

        /// <summary>
        /// The library is loaded, and each export is looked up, on the first call to a given method
        /// rather than at startup, so a missing library or export only shows up as an exception at
        /// that call. logfunc reaches native code as a bare function pointer. The delegate object
        /// behind it must stay referenced from managed code for as long as native code may call it,
        /// because the garbage collector cannot see the native copy.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern nint CreateEngine(IntPtr mediacore, IntPtr deviceModule,[MarshalAs(UnmanagedType.FunctionPtr)]LogSipMessageDelegate logfunc, InteropSettings settings);

        /// <summary>
        /// This method takes no engine pointer, so the call cannot target one engine over another.
        /// The path goes through the ANSI code page rather than UTF-8, so characters outside that
        /// code page do not reach the native side unchanged.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern void SetSipLogPath([MarshalAs (UnmanagedType.LPStr)]string path);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void StopSIPConnection(IntPtr ptr);

        /// <summary>
        /// The result is read as a single byte. Without I1, the marshaler would expect a four-byte
        /// Win32 BOOL and could read bytes the native function never set. timefunc, textfunc and
        /// notifyfunc follow the same lifetime rule as logfunc in CreateEngine.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool StartConnection(IntPtr ptr,[MarshalAs(UnmanagedType.FunctionPtr)]ResipTimerDelegate timefunc, Callbacks registercallbacks, [MarshalAs (UnmanagedType.FunctionPtr)] IncomingTextDelegate textfunc, MessageCallbacks msgCallbacks, [MarshalAs (UnmanagedType.FunctionPtr)] IncomingNotifyDelegate notifyfunc);

        /// <summary>
        /// The pointer is passed by value, so this call cannot clear the caller's copy; whoever
        /// holds it keeps the old value afterwards.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DestroyEngine(IntPtr ptr);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ProcessSIPStack(IntPtr ptr);

        /// <summary>
        /// The one-byte bool return works the same way as in StartConnection. The profile is passed
        /// without ref here, unlike in the subscribe and publish calls below.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs (UnmanagedType.I1)]
        internal static extern bool AddProfile(IntPtr ptr, InteropProfile p);

        /// <summary>
        /// Removal identifies the profile by an int id, not by the InteropProfile value passed to
        /// AddProfile.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void RemoveProfile(IntPtr ptr,int profileId);

        /// <summary>
        /// The profile is passed by ref, so whatever the native side writes into it can flow back
        /// to the caller's value. The aor string crosses as UTF-8, and the subscribe flag crosses
        /// as one byte.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SubscribeBusyLamp(IntPtr ptr, ref InteropProfile p, [MarshalAs(UnmanagedType.LPUTF8Str)]string aor, [MarshalAs(UnmanagedType.I1)] bool subscribe);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SubscribePresence(IntPtr ptr, ref InteropProfile p, [MarshalAs(UnmanagedType.LPUTF8Str)]string aor, [MarshalAs(UnmanagedType.I1)] bool subscribe);

        /// <summary>
        /// A null string in any of the three text arguments reaches native code as a null pointer,
        /// not as an empty string.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void PublishPresence(IntPtr ptr, ref InteropProfile p, [MarshalAs(UnmanagedType.LPUTF8Str)]string status, [MarshalAs(UnmanagedType.LPUTF8Str)]string activity, [MarshalAs(UnmanagedType.LPUTF8Str)]string note);

        /// <summary>
        /// Unlike ReRegisterProfile and UnregisterProfile, which take only an int id, this call
        /// takes the whole profile value and returns a one-byte bool.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs (UnmanagedType.I1)]
        internal static extern bool RegisterProfile(IntPtr ptr, InteropProfile p);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ReRegisterProfile(IntPtr ptr, int profile);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void UnregisterProfile(IntPtr ptr, int profile);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCallingCallbacks(IntPtr ptr, CallCallbacks callcontrolCallbacks);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern int QuerySipStack(IntPtr ptr,int param);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetOutgoingProfile(IntPtr ptr,int profile);

        /// <summary>
        /// stopregister is marshaled as one byte; a four-byte BOOL layout would not match this
        /// declaration.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void UnregisterTerminateProfile(IntPtr ptr, int profile, [MarshalAs (UnmanagedType.I1)] bool stopregister);

        /// <summary>
        /// The caller supplies callId; it is not returned. The later call-control methods also take
        /// an int callId, though its position varies between methods.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs (UnmanagedType.I1)]
        public static extern bool MakeNativeOutgoingCall(IntPtr ptr, [MarshalAs(UnmanagedType.LPUTF8Str)] string dest, int callId, [MarshalAs(UnmanagedType.I1)] bool useVideo);

        /// <summary>
        /// The result is a C# long, which is 64 bits on every platform. The native function
        /// therefore has to return a fixed 64-bit type for the value to arrive intact.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern long SendSMSMessage(IntPtr ptr, [MarshalAs(UnmanagedType.LPUTF8Str)] string dest, int profId, [MarshalAs(UnmanagedType.LPUTF8Str)] string text, [MarshalAs(UnmanagedType.LPUTF8Str)] string contentType);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void EndCall(IntPtr ptr, int callId);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RefreshCall(IntPtr ptr, int callId);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RenewTransports(IntPtr ptr, InteropSettings settings);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AddTransports(IntPtr ptr);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void TerminateConnections(IntPtr ptr);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void HandleIpChange(IntPtr ptr);

        /// <summary>
        /// The array is pinned and its address handed over. Native code learns its size only from
        /// destLen, so destLen must not exceed destBuf.Length. The bytes come back raw, and
        /// decoding them is left to the caller.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetAccountContact(IntPtr ptr, int profileId, [Out] byte[] destBuf, int destLen);

        /// <summary>
        /// Like SetSipLogPath, this uses CharSet.Ansi with LPStr. The contact string is therefore
        /// converted through the ANSI code page, not UTF-8.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SendStaleContactUnreg(IntPtr ptr, int profileId, [MarshalAs(UnmanagedType.LPStr)] string oldContact);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CancelCall(IntPtr ptr, int callId);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendProvisionalResponse(IntPtr ptr, int callId, [MarshalAs(UnmanagedType.I1)] bool useVideo);

        /// <summary>
        /// The managed name differs from the export name. EntryPoint holds the real export name, so
        /// the C# name can change freely, but the string must match the library. Methods without
        /// EntryPoint are looked up by their own method name, so renaming one of them breaks the
        /// lookup.
        /// </summary>
        [DllImport("engine", EntryPoint = "SetVideoQualitySetting", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetVideoQuality(IntPtr ptr, int quality);

        /// <summary>
        /// The call resolves to the export SetVideoResolutionSetting. Width and height go across as
        /// two separate ints.
        /// </summary>
        [DllImport("engine", EntryPoint = "SetVideoResolutionSetting", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetVideoResolution(IntPtr ptr, int width, int height);

        /// <summary>
        /// outW and outH are pinned and written by native code, which is told only maxCount. Both
        /// arrays therefore need at least maxCount elements; with maxCount 8, each array needs 8 or
        /// more entries.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetCameraSupportedResolutions(IntPtr ptr, int devId, int maxCount, [Out] int[] outW, [Out] int[] outH);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AddVideo(IntPtr ptr, int callId);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RemoveVideo(IntPtr ptr, int callId);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void HoldCall(IntPtr ptr, int callId);

        /// <summary>
        /// The argument order here is bool first, then callId, the reverse of most methods in this
        /// class that take both.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendVideoForCall(IntPtr ptr,[MarshalAs(UnmanagedType.I1)] bool send, int callId);

        /// <summary>
        /// videoStats is passed by ref, so values the native side writes into it can flow back to
        /// the caller.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CheckRenderRate(IntPtr ptr,int callId, ref InteropVideoStats videoStats);

        /// <summary>
        /// callStats is passed by ref, as videoStats is in CheckRenderRate, so it can carry
        /// native-written values back.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetCallStats(IntPtr ptr, int callId, ref InteropCallStats callStats);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UnHoldCall(IntPtr ptr, int callId);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void MergeCall(IntPtr ptr, int callId);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SplitCall(IntPtr ptr, int callId);

        /// <summary>
        /// acceptVideo crosses as one byte.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AnswerCall(IntPtr ptr, int callId, [MarshalAs (UnmanagedType.I1)] bool acceptVideo);

        /// <summary>
        /// dest comes before callId here, and also in ReferCall.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ForwardCall(IntPtr ptr, [MarshalAs(UnmanagedType.LPUTF8Str)] string dest, int callId);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeclineCall(IntPtr ptr, int callId);

        /// <summary>
        /// mute comes before callId, as in SendVideoForCall.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void MuteCall(IntPtr ptr, [MarshalAs(UnmanagedType.I1)] bool mute, int callId);

        /// <summary>
        /// dtmfch is an int. A C# char converts to it implicitly as its UTF-16 code unit, so '5'
        /// arrives as 53.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendDtmfChar(IntPtr ptr, int callId, int dtmfch, int mode);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopDtmf(IntPtr ptr, int callId);

        /// <summary>
        /// This call takes no callId, unlike SetRemoteRenderer and SetLocalRenderer.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ResizeRenderView(IntPtr ptr, int width, int height);

        /// <summary>
        /// The window handles pass unchanged as plain pointers; the marshaler neither checks nor
        /// keeps them alive. videoResizeFunc must stay referenced while native code can call it,
        /// like logfunc in CreateEngine.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRemoteRenderer(IntPtr ptr,int callId, IntPtr remotewindow,int width, int height,IntPtr buttonswindow, IntPtr localwindow,[MarshalAs(UnmanagedType.FunctionPtr)]VideoResizeDelegate videoResizeFunc);

        /// <summary>
        /// The window handle passes through untouched. description crosses as UTF-8 and icon as a
        /// plain int.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetTaskbarOverlayIcon(IntPtr ptr,IntPtr window, int icon, [MarshalAs(UnmanagedType.LPUTF8Str)]string description);

        /// <summary>
        /// btnCallback and closedCallback both become bare function pointers. Each delegate must
        /// stay referenced from managed code for as long as native code may invoke it.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CreateNativeVideoWindow(IntPtr ptr, int callId,[MarshalAs(UnmanagedType.FunctionPtr)]VideoButtonDelegate btnCallback,[MarshalAs(UnmanagedType.FunctionPtr)]VideoWindowClosedDelegate closedCallback, [MarshalAs(UnmanagedType.LPUTF8Str)] string callerName);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DestroyNativeVideoWindow(IntPtr ptr,int callId);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseNativeVideoWindow(IntPtr ptr, int callId);

        /// <summary>
        /// Each of the four update calls passes its flag as a single byte, next to the callId.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UpdateVideoMuteState(IntPtr ptr, int callId, [MarshalAs(UnmanagedType.I1)] bool muted);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UpdateVideoPauseState(IntPtr ptr, int callId, [MarshalAs(UnmanagedType.I1)] bool paused);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UpdateVideoEnabledState(IntPtr ptr, int callId, [MarshalAs(UnmanagedType.I1)] bool enabled);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UpdateVideoSendState(IntPtr ptr, int callId, [MarshalAs(UnmanagedType.I1)] bool sending);

        /// <summary>
        /// This call has the same shape as SetRemoteRenderer, minus the localwindow handle; its
        /// first handle keeps the name remotewindow. videoResizeFunc follows the same lifetime
        /// rule.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetLocalRenderer(IntPtr ptr, int callId,IntPtr remotewindow, int width, int height,IntPtr buttonswindow,[MarshalAs(UnmanagedType.FunctionPtr)]VideoResizeDelegate videoResizeFunc);

        /// <summary>
        /// The file path crosses as UTF-8, unlike the ANSI path in SetSipLogPath. The result is a
        /// 64-bit long.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern long StartCallRecording(IntPtr ptr, [MarshalAs(UnmanagedType.LPUTF8Str)]string file, int callId);

        /// <summary>
        /// endcall crosses as one byte. The result, like that of EndCallRecording, is a 64-bit
        /// long.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern long StopCallRecording(IntPtr ptr, int callId,[MarshalAs(UnmanagedType.I1)] bool endcall);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern long EndCallRecording(IntPtr ptr, int callId);

        /// <summary>
        /// attended crosses as one byte. alternate is a plain int whose values are left to the
        /// native side.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReferCall(IntPtr ptr, [MarshalAs(UnmanagedType.LPUTF8Str)] string dest, int callId, [MarshalAs (UnmanagedType.I1)] bool attended, int alternate);

        /// <summary>
        /// callId is a UTF-8 string here, unlike the int callId in the call-control methods. profId
        /// comes before it.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendPushConnect(IntPtr ptr, int profId, [MarshalAs(UnmanagedType.LPUTF8Str)] string callId, [MarshalAs(UnmanagedType.LPUTF8Str)] string pushuri,[MarshalAs(UnmanagedType.LPUTF8Str)] string pushToken);

        // ---- XMPP ----
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool XmppSetCallbacks(IntPtr ptr, XmppCallbacks callbacks);

        /// <summary>
        /// The one-byte bool return works as in AddProfile. The XMPP profile has its own type,
        /// separate from the SIP InteropProfile.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool XmppAddProfile(IntPtr ptr, InteropXmppProfile profile);

        /// <summary>
        /// XMPP profiles are removed by int id, mirroring RemoveProfile on the SIP side.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppRemoveProfile(IntPtr ptr, int profileId);

        /// <summary>
        /// The result is a one-byte bool; connecting is per profile id.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool XmppConnect(IntPtr ptr, int profileId);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppDisconnect(IntPtr ptr, int profileId);

        /// <summary>
        /// This is the only XMPP disconnect that takes no profile id.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppDisconnectAll(IntPtr ptr);

        /// <summary>
        /// This is separate from ProcessSIPStack, though it takes the same kind of engine pointer.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ProcessXmppStack(IntPtr ptr);

        /// <summary>
        /// The connection check returns a one-byte bool for the given profile id.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool XmppIsConnected(IntPtr ptr, int profileId);

        /// <summary>
        /// The result is a 64-bit long; jid and body cross as UTF-8.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern long XmppSendMessage(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string jid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string body);

        // XmppSendMessage2: like XmppSendMessage, but also writes the
        // stanza id into outStanzaId.
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern long XmppSendMessage2(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string jid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string body,
            [Out] byte[] outStanzaId, int outBufSize);

        /// <summary>
        /// state is a plain int, so no enum checking happens at this boundary.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppSendChatState(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string jid, int state);

        /// <summary>
        /// Unlike the SIP PublishPresence, this takes a profile id and an int show, not a ref
        /// profile and three strings.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppPublishPresence(IntPtr ptr, int profileId,
            int show, [MarshalAs(UnmanagedType.LPUTF8Str)] string status);

        /// <summary>
        /// subscribe crosses as one byte.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppSubscribePresence(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string jid,
            [MarshalAs(UnmanagedType.I1)] bool subscribe);

        /// <summary>
        /// accept crosses as one byte.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppRespondSubscription(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string jid,
            [MarshalAs(UnmanagedType.I1)] bool accept);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppRequestRoster(IntPtr ptr, int profileId);

        /// <summary>
        /// name and group may be null, and a null reaches native code as a null pointer rather than
        /// an empty string.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppAddContact(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string jid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string name,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string group);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppRemoveContact(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string jid);

        /// <summary>
        /// Rooms are addressed by roomJid; nick is the name used in the room.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppJoinRoom(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string roomJid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string nick);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppLeaveRoom(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string roomJid);

        /// <summary>
        /// The result is a 64-bit long, as in XmppSendMessage.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern long XmppSendGroupMessage(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string roomJid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string body);

        // as XmppSendMessage2, but for the MUC room
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern long XmppSendGroupMessage2(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string roomJid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string body,
            [Out] byte[] outStanzaId, int outBufSize);

        // ---- MUC room discovery / management ----

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppDiscoverRooms(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string server);

        /// <summary>
        /// persistent, isPublic and membersOnly are plain ints, not marshaled bools, so the caller
        /// chooses the exact numeric values.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppConfigureRoom(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string roomJid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string roomName,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string description,
            int persistent, int isPublic, int membersOnly);

        /// <summary>
        /// reason may be null, in which case native code gets a null pointer.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppInviteToRoom(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string roomJid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string inviteeJid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string reason);

        /// <summary>
        /// The occupant is named by nick, not by JID.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppKickFromRoom(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string roomJid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string nick,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string reason);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppSetRoomSubject(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string roomJid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string subject);

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppDestroyRoom(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string roomJid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string reason);

        /// <summary>
        /// This returns nothing, so no room list is available from the call itself.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppQueryJoinedRooms(IntPtr ptr, int profileId);

        // ---- XEP-0333 chat markers ----

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppSendChatMarker(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string jid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string messageId,
            int markerType);

        // ---- XEP-0280 message carbons ----

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppEnableCarbons(IntPtr ptr, int profileId);

        // ---- XEP-0357 push notifications ----

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppEnablePush(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string pushServerJid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string node,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string secret);

        /// <summary>
        /// This takes the server JID and node but no secret, unlike XmppEnablePush.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppDisablePush(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string pushServerJid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string node);

        // ---- XEP-0313 message archive management ----

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppQueryMam(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string jid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string since,
            int isGroupChat);

        // ---- XEP-0363 file upload ----

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppRequestUploadSlot(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string filename,
            long fileSize,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string contentType);

        // ---- vCard-based avatars ----

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppRequestVcard(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string jid);

        // ---- XEP-0444 message reactions ----

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppSendMessageReaction(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string jid,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string messageId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string emojis);

        // ---- XEP-0234 / XEP-0260 file transfer ----

        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppAcceptFileTransfer(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string sid);

        /// <summary>
        /// The transfer is named by the same UTF-8 sid string as in XmppAcceptFileTransfer.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppRejectFileTransfer(IntPtr ptr, int profileId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string sid);

        /// <summary>
        /// This is separate from DestroyEngine, though it takes the same kind of engine pointer;
        /// the IntPtr is passed by value and is left unchanged for the caller.
        /// </summary>
        [DllImport("engine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void XmppDestroyEngine(IntPtr ptr);
    }

}
