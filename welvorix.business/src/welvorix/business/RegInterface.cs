/*
 * Defines profile registration states numbered 0 to 5, and an observer contract for per-profile
 * display state, optional error codes and account changes.
 */
using welvorix.core;

namespace welvorix.business
{
	public enum ProfileRegState
	{
		Init = 0,
		Registering = 1,
		Registered = 2,
		Unregistering = 3,
		Error = 4,
		BackgroundUnregistered = 5
	}

	public interface RegInterface
	{
		void SyncUpdateRegState(RegistrationDisplayState ds, int profileId);
		void SyncUpdateRegState(RegistrationDisplayState ds, int profileId, int err);
		void receivedAccountChanged(int profileId);
	}
}
