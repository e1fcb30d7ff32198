/*
 * Platform activity helpers: native handle, dialogs, state checks, incoming-call UI, call
 * integration, async device token retrieval, keyboard dismissal, orientation locking and immersive
 * mode.
 */
namespace welvorix.services.interfaces
{
using System;

public interface IMainActivityProvider
{
	IntPtr GetHandle();
	void ShowDialog(string message);
	bool IsActivityLoaded();
	bool IsServiceRunning();
	void ShowCallIncomingCall(string remote, int callID);
	void EnableCallIntegration();
	System.Threading.Tasks.Task<string> GetDeviceTokenAsync();
	void DismissKeyboard();
	void UnlockOrientation();
	void LockOrientationPortrait();
	void EnterImmersiveMode();
	void ExitImmersiveMode();
}
}
