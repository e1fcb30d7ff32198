/*
 * Enumerates four connection phases: idle, awaiting network, connected, background.
 */
namespace welvorix.business
{
	public enum ConnectionPhase
	{
		Idle,
		WaitingForNetwork,
		Connected,
		Background
	}
}
