/*
 * Three stack states, 0 to 2. The default value is SIP_STACK_SHUTDOWN.
 */
namespace welvorix.core;

	public enum SipStackState
	{
		SIP_STACK_SHUTDOWN,
		SIP_STACK_CREATED,
		SIP_STACK_RUNNING
	}
