/*
 * Connects calls to a system call UI. It reports hold, active, disconnected, incoming and outgoing
 * calls, and receives Did-prefixed user actions, each keyed by a call uuid string.
 */
using welvorix.core;

namespace welvorix.services.interfaces;

using welvorix.core;

public interface ICallKit
{
    void SetHold(CallDisplayInfo info);
    void SetActive(CallDisplayInfo info);
    void SetDisconnected(CallDisplayInfo info, DisconnectReason reason);
    bool CheckAccountEnabled();
    void StartIncomingCall(CallDisplayInfo info, string remote);
    void StartOutgoingCall(int callId, string number);
	void CreateAccount();
	void SetCallKitIncomingState(bool state);
	bool CallKitIncomingState();
	void EndCalls();
	void EndUICall(string uuid);
	void TriggerAnswer(string uuid);
	void SendTriggerAnswerNotification();
	bool MakeCall(string number, bool video, string uuid);
	void FinishCall(string uuid);
	void DidMuteCall(string uuid, bool muted);
	void DidHoldCall(string uuid, bool hold);
	/// <summary>
	/// Each Did member takes the call's uuid string plus the value of the action, such as mute,
	/// hold or the DTMF digits.
	/// </summary>
	void DidEndCall(string uuid);
	void DidAnswerCall(string uuid);
	void DidDTMFDigits(string uuid, string digits);
	void DidGroupCall(string uuid, string groupuuid);

    bool IsPushCallPendingAnswer { get; }

    string PendingPushCallerName { get; }
}
