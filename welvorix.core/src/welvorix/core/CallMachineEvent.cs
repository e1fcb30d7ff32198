using System.ComponentModel.DataAnnotations.Schema;

namespace welvorix.core
{
    // Core call event class - used for communication with the call state/machine for actions, status, and updates
    public class CallMachineEvent : WelvoRixEvent
    {
        /// <summary>
        /// Fixed at construction; read through CallId().
        /// </summary>
        private int mCallId;

        /// <summary>
        /// Ties an event id to the call it concerns for the call state machine.
        /// </summary>
        public CallMachineEvent(EventId id, int callId) : base(id)
        {
            mCallId = callId;
        }

        public int CallId()
        {
            return mCallId;
        }
    }

}
