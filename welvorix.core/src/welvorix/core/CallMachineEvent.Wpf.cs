using WelvoRix.Core;


namespace WelvoRix.Core
{
    /// <summary>
    /// Call event that carries the ID of the call it concerns.
    /// </summary>
    public class CallMachineEvent : WelvoRixEvent
    {
        /// <summary>
        /// Set once in the constructor; no setter exists.
        /// </summary>
        int mCallId;

        /**
         * constructor
         * @param callId call ID
         */
        public CallMachineEvent(EventId id ,int callId) : base(id)
        {
            mCallId = callId;
        }
        /**
         * get call ID for the event
         * @return call id
         */
        public int CallId()
        {
            return mCallId;
        }
    }
}
