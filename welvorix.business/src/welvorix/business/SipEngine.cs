/*
 * Wraps one native SIP and XMPP engine handle. The constructor builds the engine from a media core
 * handle, a device module handle, a log callback and settings; nearly every instance method then
 * passes that handle and its arguments to the matching SipEngineNative entry point. Dispose zeroes
 * the handle atomically and destroys the engine once. All instances share one static log file:
 * SipEngineLog filters lines, timestamps them and appends them under _logLock, SetSipLogPath
 * redirects the file and ClearSipLog deletes it. A few XMPP send methods and
 * DestroyNativeVideoWindow keep working with a native library that lacks newer exports by catching
 * EntryPointNotFoundException.
 */
using Microsoft.Win32.SafeHandles;
using welvorix.core;
using System;
using System.Text;
using System.Threading;

namespace welvorix.business
{
	public class SipEngine : IDisposable
	{
		private IntPtr handle;
		/// <summary>
		/// The field is static, so every engine writes to the same file. It stays null until
		/// SetSipLogPath sets it or the first SipEngineLog call computes a default.
		/// </summary>
		private static string _sipLogPath;

		protected virtual void Dispose(Boolean disposing)
		{
			// Exchanging with zero lets only one caller of a repeated or concurrent Dispose see
			// the live pointer and destroy it; after that, Handle() returns IntPtr.Zero.
			var sipEngine = Interlocked.Exchange(ref handle, IntPtr.Zero);

			if (sipEngine != IntPtr.Zero)
				SipEngineNative.DestroyEngine(sipEngine);
		}

		public IntPtr Handle()
		{
			return handle;
		}

		// Implement IDisposable.
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Both input handles are read before the native call, so mediacore and deviceModule must
		/// still be live here; a disposed MediaCore would hand IntPtr.Zero to the engine.
		/// </summary>
		public SipEngine(InteropSettings s, MediaCore mediacore, MediaDeviceModule deviceModule, LogSipMessageDelegate logfunc)
		{
			var mc = mediacore.Handle();
			var dm = deviceModule.Handle();
			// These diagnostic lines go through the same filtered log file as SIP traffic, and the
			// handles are written in hex, for example 0x1A2B.
			SipEngineLog($"SipEngine ctor: mc=0x{mc:X}, dm=0x{dm:X}, logfunc null={logfunc == null}");
			SipEngineLog($"SipEngine ctor: settings dns1={s.dns1}, dns2={s.dns2}, ua={s.useragent}, sipport={s.sipport}, enableSipLog={s.enableSipLog}");
			SipEngineLog("SipEngine ctor: calling P/Invoke CreateEngine...");

			try
			{
				// If the P/Invoke fails, for example because the library or the entry point cannot
				// be loaded, the exception type, message and stack trace are logged and the
				// exception is rethrown, so construction fails and no engine exists.
				handle = SipEngineNative.CreateEngine(mc, dm, logfunc, s);
				SipEngineLog($"SipEngine ctor: P/Invoke returned handle=0x{handle:X}");
			}
			catch (Exception exc)
			{
				SipEngineLog("SipEngine ctor: EXCEPTION " + exc.GetType().Name + ": " + exc.Message);
				SipEngineLog("SipEngine ctor: StackTrace: " + exc.StackTrace);
				throw;
			}
		}

		// When null, the log falls back to a dated file in the user documents folder.
		public static void SetSipLogPath(string path)
		{
			// The managed path is stored first, so SipEngineLog uses it even when the native
			// SetSipLogPath export is missing or throws, because that failure is ignored.
			_sipLogPath = path;
			try { SipEngineNative.SetSipLogPath(path); } catch { }
		}

		// Deletes the SIP log file.
		public static void ClearSipLog()
		{
			string path;
			// The path is read under the writers' lock. A null or empty path means no file has
			// been chosen yet, so there is nothing to delete.
			lock (_logLock) { path = _sipLogPath; }
			if (string.IsNullOrEmpty(path)) return;
			// Holding _logLock across both the existence check and the delete keeps a concurrent
			// append out. An IO failure is swallowed and leaves the file in place, and the next
			// SipEngineLog call creates the file again because AppendAllText creates missing
			// files.
			try { lock (_logLock) { if (System.IO.File.Exists(path)) System.IO.File.Delete(path); } }
			catch { /* log file may be in use */ }
		}

		/// <summary>
		/// Never throws: every failure, including IO errors, is swallowed so that logging cannot
		/// break the engine calls that use it.
		/// </summary>
		internal static void SipEngineLog(string message)
		{
			try
			{
				if (string.IsNullOrEmpty(message)) return;
				// Trailing CR and LF are stripped because one \n is added on write; a message made
				// only of line breaks, such as "\r\n", is dropped.
				var trimmed = message.TrimEnd('\r', '\n');
				// Surviving lines then go through IsPjsipInternalLog, which tests the SIP
				// keep-markers before the pjsua, pjlib and pjsip drop-markers. A line that
				// contains both " RX " and "pjsip" is therefore kept. Matching is case-sensitive.
				if (trimmed.Length == 0) return;

				// Drop pjsip / pjsua / pjlib internal chatter; actual SIP
				// messages (received/sent requests and responses) are kept.
				if (IsPjsipInternalLog(trimmed))
					return;

				// With no path set, "siplog.txt" is split into "siplog" and ".txt", and the local
				// date in yyyyMMdd form goes between them, inside the user's Documents folder. The
				// result is cached, so lines logged after midnight still go to the first day's
				// file.
				var path = _sipLogPath;
				if (path == null)
				{
					var myDocuments = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
					string filename = System.IO.Path.GetFileNameWithoutExtension("siplog.txt");
					string extension = System.IO.Path.GetExtension("siplog.txt");
					path = System.IO.Path.Combine(myDocuments, $"{filename}{DateTime.Now:yyyyMMdd}{extension}");
					_sipLogPath = path;
				}
				// Each line gets an HH:mm:ss.fff local-time prefix; the lock serialises appends
				// from other threads and keeps them apart from ClearSipLog.
				lock (_logLock)
					System.IO.File.AppendAllText(path, $"{DateTime.Now:HH:mm:ss.fff} {trimmed}\n");
			}
			catch { }
		}

		// Returns true for log lines that come from pjsip/pjsua/pjlib's
		// plumbing rather than from a SIP message we exchange with the peer.
		private static bool IsPjsipInternalLog(string msg)
		{
			// Always keep anything that looks like a SIP message body or
			// status line.
			if (msg.Contains("SIP/2.0") ||
				msg.Contains("--begin msg--") ||
				msg.Contains(" TX ") ||
				msg.Contains(" RX "))
				return false;

			// Drop the pjsua / pjlib plumbing.
			return msg.Contains("pjsua")
				|| msg.Contains("pjlib")
				|| msg.Contains("pjsip");
		}

		/// <summary>
		/// From here on, most wrappers pass handle without checking it, so after Dispose they call
		/// native code with IntPtr.Zero; only the three subscribe and publish methods below test
		/// for zero.
		/// </summary>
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
			// A zero handle, which is what Dispose leaves behind, is logged and skipped rather
			// than thrown.
			if (handle == IntPtr.Zero) { SipEngineLog("SubscribeBusyLamp: handle is zero, skipping"); return; }
			SipEngineNative.SubscribeBusyLamp(handle, ref p, aor, subscribe);
		}

		public void SubscribePresence(InteropProfile p, string aor, bool subscribe)
		{
			if (handle == IntPtr.Zero) { SipEngineLog("SubscribePresence: handle is zero, skipping"); return; }
			// Unlike the other two guarded methods, this one also logs every call with its handle,
			// target address and subscribe direction.
			SipEngineLog($"SubscribePresence: handle=0x{handle:X} aor={aor} subscribe={subscribe}");
			SipEngineNative.SubscribePresence(handle, ref p, aor, subscribe);
		}

		public void PublishPresence(InteropProfile p, string status, string activity, string note)
		{
			if (handle == IntPtr.Zero) { SipEngineLog("PublishPresence: handle is zero, skipping"); return; }
			SipEngineNative.PublishPresence(handle, ref p, status, activity, note);
		}

		public void	SetNewVideoSize(VideoSize size)
		{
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

		public void ReRegisterProfile(int p)
		{
			SipEngineNative.ReRegisterProfile(handle, p);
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

		/// <summary>
		/// Any delegate passed here becomes a native function pointer; the caller must keep it
		/// referenced while the engine may call back, because the marshaller does not keep it alive
		/// after the call returns.
		/// </summary>
		public bool StartConnection(
			ResipTimerDelegate timefunc,
			Callbacks registercallbacks,
			IncomingTextDelegate textfunc,
			MessageCallbacks msgCallbacks,
			IncomingNotifyDelegate notifyfunc)
		{
			return SipEngineNative.StartConnection(handle, timefunc, registercallbacks, textfunc, msgCallbacks, notifyfunc);
		}

		public void StopSIPConnection()
		{
			SipEngineNative.StopSIPConnection(handle);
		}

		/// <summary>
		/// contentType defaults to null and is passed to native code unchanged; the returned id
		/// comes straight from the engine.
		/// </summary>
		public long SendSMSMessage(string destAddress, int profId,  string text, string contentType = null )
		{
			return SipEngineNative.SendSMSMessage(handle, destAddress, profId, text, contentType);
		}


		public void SetCallControlCallbacks(CallCallbacks callcontrolCallbacks)
		{
			SipEngineNative.SetCallingCallbacks(handle, callcontrolCallbacks);
		}

		public bool MakeNativeOutgoingCall(string dest, int callId, bool useVideo)
		{
			return SipEngineNative.MakeNativeOutgoingCall(handle, dest, callId, useVideo);
		}

		public void RefreshCall(int callId)
		{
			SipEngineNative.RefreshCall(handle, callId);
		}

		public void RemoveTransports(InteropSettings s)
		{
			SipEngineNative.RenewTransports(handle, s);
		}

		public void AddTransports()
		{
			SipEngineNative.AddTransports(handle);
		}

		public void TerminateConnections()
		{
			SipEngineNative.TerminateConnections(handle);
		}

		public void HandleIpChange()
		{
			SipEngineNative.HandleIpChange(handle);
		}

		public string GetAccountContact(int profileId)
		{
			// The native call writes UTF-8 bytes into this 512-byte buffer and returns how many it
			// wrote, so that count must not exceed the buffer length.
			byte[] buf = new byte[512];
			int len = SipEngineNative.GetAccountContact(handle, profileId, buf, buf.Length);
			// A zero or negative length gives string.Empty; otherwise only the first len bytes are
			// decoded, so no terminator is needed.
			return len > 0 ? Encoding.UTF8.GetString(buf, 0, len) : string.Empty;
		}

		public void SendStaleContactUnreg(int profileId, string oldContactUri)
		{
			// A null or empty old contact URI makes no native call at all.
			if (string.IsNullOrEmpty(oldContactUri)) return;
			SipEngineNative.SendStaleContactUnreg(handle, profileId, oldContactUri);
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

		public void SetVideoQuality(int quality)
		{
			SipEngineNative.SetVideoQuality(handle, quality);
		}

		public void SetVideoResolution(int width, int height)
		{
			SipEngineNative.SetVideoResolution(handle, width, height);
		}

		public int GetCameraSupportedResolutions(int devId, int maxCount, int[] outW, int[] outH)
		{
			return SipEngineNative.GetCameraSupportedResolutions(handle, devId, maxCount, outW, outH);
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
			// stats is passed by reference, so whatever the native call writes lands in the
			// caller's variable.
			SipEngineNative.CheckRenderRate(handle, callId, ref stats);
		}

		public void GetCallStats(int callId, ref InteropCallStats stats)
		{
			SipEngineNative.GetCallStats(handle, callId, ref stats);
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
			// The enum goes to native code as its underlying int value.
			SipEngineNative.SetTaskbarOverlayIcon(handle, window, (int)icon, description);
		}

		public void SetRemoteRenderer(int callId, IntPtr remotewindow, int width, int height, IntPtr buttonswindow, IntPtr localwindow, VideoResizeDelegate videoResizeFunc)
		{
			// videoResizeFunc crosses to native code as a callback, so it must stay referenced
			// while the renderer may call it, as with StartConnection.
			SipEngineNative.SetRemoteRenderer(handle, callId, remotewindow, width, height, buttonswindow, localwindow, videoResizeFunc);
		}

		public void SetLocalRenderer(int callId, IntPtr localwindow, int width, int height, IntPtr buttonswindow, VideoResizeDelegate videoResizeFunc)
		{
			SipEngineNative.SetLocalRenderer(handle, callId, localwindow, width, height, buttonswindow, videoResizeFunc);
		}

		/// <summary>
		/// callerName defaults to null; both callbacks are subject to the same lifetime rule as the
		/// other native callbacks.
		/// </summary>
		public void CreateNativeVideoWindow(int callId, VideoButtonDelegate btnCallback, VideoWindowClosedDelegate closedCallback, string callerName = null)
		{
			SipEngineNative.CreateNativeVideoWindow(handle, callId, btnCallback, closedCallback, callerName);
		}

		public void DestroyNativeVideoWindow(int callId)
		{
			try
			{
				// Only a missing export is tolerated: it is written to the console, not to the SIP
				// log, and the method returns normally. Any other exception propagates to the
				// caller.
				SipEngineNative.DestroyNativeVideoWindow(handle, callId);
			}
			catch (EntryPointNotFoundException ex)
			{
				// Native library may not export this entry point
				Console.WriteLine("[SipEngine] DestroyNativeVideoWindow not available (" + ex.Message + ") — skipping");
			}
		}

		public void CloseNativeVideoWindow(int callId)
		{
			SipEngineNative.CloseNativeVideoWindow(handle, callId);
		}

		public void UpdateVideoMuteState(int callId, bool muted)
		{
			SipEngineNative.UpdateVideoMuteState(handle, callId, muted);
		}

		public void UpdateVideoPauseState(int callId, bool paused)
		{
			SipEngineNative.UpdateVideoPauseState(handle, callId, paused);
		}

		public void UpdateVideoEnabledState(int callId, bool enabled)
		{
			SipEngineNative.UpdateVideoEnabledState(handle, callId, enabled);
		}

		public void UpdateVideoSendState(int callId, bool sending)
		{
			SipEngineNative.UpdateVideoSendState(handle, callId, sending);
		}

		public void StartCallRecording(string file, int callId)
		{
			SipEngineNative.StartCallRecording(handle, file, callId);
		}

		public void StopRecording(int callId, bool endcall)
		{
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

		/// <summary>
		/// Here callId is a string, unlike the int call ids the call-control methods use.
		/// </summary>
		public void SendPushConnect(int profId, string callId, string pushuri, string pushToken)
		{
			SipEngineNative.SendPushConnect(handle, profId, callId, pushuri, pushToken);
		}

		// XMPP
		public bool XmppSetCallbacks(XmppCallbacks callbacks)
		{
			return SipEngineNative.XmppSetCallbacks(handle, callbacks);
		}

		public bool XmppAddProfile(InteropXmppProfile profile)
		{
			return SipEngineNative.XmppAddProfile(handle, profile);
		}

		public void XmppRemoveProfile(int profileId)
		{
			SipEngineNative.XmppRemoveProfile(handle, profileId);
		}

		public bool XmppConnect(int profileId)
		{
			return SipEngineNative.XmppConnect(handle, profileId);
		}

		public void XmppDisconnect(int profileId)
		{
			SipEngineNative.XmppDisconnect(handle, profileId);
		}

		public void XmppDisconnectAll()
		{
			SipEngineNative.XmppDisconnectAll(handle);
		}

		public void ProcessXmppStack()
		{
			SipEngineNative.ProcessXmppStack(handle);
		}

		public long XmppSendMessage(int profileId, string jid, string body)
		{
			return SipEngineNative.XmppSendMessage(handle, profileId, jid, body);
		}

		public long XmppSendMessage2(int profileId, string jid, string body, out string stanzaId)
		{
			// The native side writes the stanza id into these 256 bytes as NUL-terminated UTF-8,
			// and ReadUtf8 decodes it.
			var buf = new byte[256];
			try
			{
				long id = SipEngineNative.XmppSendMessage2(handle, profileId, jid, body, buf, buf.Length);
				stanzaId = ReadUtf8(buf);
				return id;
			}
			catch (EntryPointNotFoundException)
			{
				// EntryPointNotFoundException is raised when the export is bound, before anything
				// is sent, so this fallback sends the message only once. With no stanza id from
				// native code, the numeric id stands in as text; for example, 42 becomes "42".
				long id = SipEngineNative.XmppSendMessage(handle, profileId, jid, body);
				stanzaId = id.ToString();
				return id;
			}
		}

		static string ReadUtf8(byte[] buf)
		{
			// Decoding stops at the first zero byte or at the end of the buffer. The bytes
			// 'a','b',0,'c' give "ab", and a full buffer with no zero is decoded entirely.
			int n = 0;
			while (n < buf.Length && buf[n] != 0) n++;
			return System.Text.Encoding.UTF8.GetString(buf, 0, n);
		}

		public void XmppSendChatState(int profileId, string jid, int state)
		{
			SipEngineNative.XmppSendChatState(handle, profileId, jid, state);
		}

		public void XmppPublishPresence(int profileId, int show, string status)
		{
			SipEngineNative.XmppPublishPresence(handle, profileId, show, status);
		}

		public void XmppSubscribePresence(int profileId, string jid, bool subscribe)
		{
			SipEngineNative.XmppSubscribePresence(handle, profileId, jid, subscribe);
		}

		public void XmppRespondSubscription(int profileId, string jid, bool accept)
		{
			SipEngineNative.XmppRespondSubscription(handle, profileId, jid, accept);
		}

		public void XmppRequestRoster(int profileId)
		{
			SipEngineNative.XmppRequestRoster(handle, profileId);
		}

		public void XmppAddContact(int profileId, string jid, string name, string group)
		{
			SipEngineNative.XmppAddContact(handle, profileId, jid, name, group);
		}

		public void XmppRemoveContact(int profileId, string jid)
		{
			SipEngineNative.XmppRemoveContact(handle, profileId, jid);
		}

		public void XmppJoinRoom(int profileId, string roomJid, string nick)
		{
			SipEngineNative.XmppJoinRoom(handle, profileId, roomJid, nick);
		}

		public void XmppLeaveRoom(int profileId, string roomJid)
		{
			SipEngineNative.XmppLeaveRoom(handle, profileId, roomJid);
		}

		public long XmppSendGroupMessage(int profileId, string roomJid, string body)
		{
			return SipEngineNative.XmppSendGroupMessage(handle, profileId, roomJid, body);
		}

		public long XmppSendGroupMessage2(int profileId, string roomJid, string body, out string stanzaId)
		{
			var buf = new byte[256];
			try {
				// This uses the same 256-byte buffer and single-send fallback as XmppSendMessage2,
				// with the group-message exports instead.
				long id = SipEngineNative.XmppSendGroupMessage2(handle, profileId, roomJid, body, buf, buf.Length);
				stanzaId = ReadUtf8(buf);
				return id;
			} catch (EntryPointNotFoundException) {
				long id = SipEngineNative.XmppSendGroupMessage(handle, profileId, roomJid, body);
				stanzaId = id.ToString();
				return id;
			}
		}

		public void XmppDiscoverRooms(int profileId, string server)
		{
			SipEngineNative.XmppDiscoverRooms(handle, profileId, server);
		}

		public void XmppConfigureRoom(int profileId, string roomJid, string roomName,
			string description, bool persistent, bool isPublic, bool membersOnly)
		{
			// The native signature takes the three flags as 1 or 0 ints, not bools.
			SipEngineNative.XmppConfigureRoom(handle, profileId, roomJid, roomName,
				description, persistent ? 1 : 0, isPublic ? 1 : 0, membersOnly ? 1 : 0);
		}

		public void XmppInviteToRoom(int profileId, string roomJid, string inviteeJid, string reason)
		{
			SipEngineNative.XmppInviteToRoom(handle, profileId, roomJid, inviteeJid, reason);
		}

		public void XmppKickFromRoom(int profileId, string roomJid, string nick, string reason)
		{
			SipEngineNative.XmppKickFromRoom(handle, profileId, roomJid, nick, reason);
		}

		public void XmppSetRoomSubject(int profileId, string roomJid, string subject)
		{
			SipEngineNative.XmppSetRoomSubject(handle, profileId, roomJid, subject);
		}

		public void XmppDestroyRoom(int profileId, string roomJid, string reason)
		{
			SipEngineNative.XmppDestroyRoom(handle, profileId, roomJid, reason);
		}

		public void XmppQueryJoinedRooms(int profileId)
		{
			SipEngineNative.XmppQueryJoinedRooms(handle, profileId);
		}

		public void XmppSendChatMarker(int profileId, string jid, string messageId, int markerType)
		{
			SipEngineNative.XmppSendChatMarker(handle, profileId, jid, messageId, markerType);
		}

		public void XmppEnableCarbons(int profileId)
		{
			SipEngineNative.XmppEnableCarbons(handle, profileId);
		}

		public void XmppEnablePush(int profileId, string pushServerJid, string node, string secret)
		{
			SipEngineNative.XmppEnablePush(handle, profileId, pushServerJid, node, secret);
		}

		public void XmppDisablePush(int profileId, string pushServerJid, string node)
		{
			SipEngineNative.XmppDisablePush(handle, profileId, pushServerJid, node);
		}

		public void XmppQueryMam(int profileId, string jid, string since, bool isGroupChat = false)
		{
			// isGroupChat defaults to false and reaches native code as 1 or 0.
			SipEngineNative.XmppQueryMam(handle, profileId, jid, since, isGroupChat ? 1 : 0);
		}

		public void XmppRequestUploadSlot(int profileId, string filename, long fileSize, string contentType)
		{
			SipEngineNative.XmppRequestUploadSlot(handle, profileId, filename, fileSize, contentType);
		}

		public void XmppRequestVcard(int profileId, string jid)
		{
			SipEngineNative.XmppRequestVcard(handle, profileId, jid);
		}

		public void XmppSendMessageReaction(int profileId, string jid, string messageId, string emojis)
		{
			SipEngineNative.XmppSendMessageReaction(handle, profileId, jid, messageId, emojis);
		}

		public void XmppAcceptFileTransfer(int profileId, string sid)
		{
			SipEngineNative.XmppAcceptFileTransfer(handle, profileId, sid);
		}

		public void XmppRejectFileTransfer(int profileId, string sid)
		{
			SipEngineNative.XmppRejectFileTransfer(handle, profileId, sid);
		}

		// Guards the SIP log file; held by SipEngineLog and ClearSipLog.
		private static readonly object _logLock = new object();
	}

	/// <summary>
	/// Through the base class, zero and -1 count as invalid. Passing true marks the handle as
	/// owned, and Ptr exposes the raw value.
	/// </summary>
	internal class SipEngineSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SipEngineSafeHandle() : base(true)
		{
		}

		public IntPtr Ptr
		{
			get { return handle; }
		}

		/// <summary>
		/// This only reports success; it makes no native call of its own.
		/// </summary>
		protected override bool ReleaseHandle()    {       return true;    }
	}
}
