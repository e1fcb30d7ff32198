/*
 * Declares Prism pub-sub events whose payload is a CallCollection or CallModeDetails, plus two
 * holders that pair a CallCollection with a System.Threading.Timer.
 */
using Prism.Events;
using System.Threading;

namespace welvorix.services.interfaces
{
    /// <summary>
    /// With Prism, each event class is obtained from an event aggregator, which publishes a payload
    /// to its subscribers.
    /// </summary>
    public class NavigateMultiTransferCallListEvent : PubSubEvent<CallCollection> { }
    public class RefreshCallListEvent : PubSubEvent<CallCollection> { }
    public class CallConnectionTimerNotification : PubSubEvent<CallCollection> { }
    public class CallModeNotification : PubSubEvent<CallModeDetails> { }
    public class CallConnectionRecordTimerNotification : PubSubEvent<CallCollection> { }

    /// <summary>
    /// Keeps a call together with its in-call timer; both fields are public and can be reassigned.
    /// </summary>
    public class CallCollectionTimerData
    {
        public CallCollection _cc;
        public System.Threading.Timer _incalltimer;

        public CallCollectionTimerData(CallCollection cc, System.Threading.Timer t)
        {
            _cc = cc;
            _incalltimer = t;
        }
    }

    /// <summary>
    /// Has the same shape as CallCollectionTimerData, but holds a record timer.
    /// </summary>
    public class CallCollectionRecordTimerData
    {
        public CallCollection _cc;
        public System.Threading.Timer _recordtimer;

        public CallCollectionRecordTimerData(CallCollection cc, System.Threading.Timer t)
        {
            _cc = cc;
            _recordtimer = t;
        }
    }

}
