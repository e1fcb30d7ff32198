/*
 * Counts call time once a second: a one-shot timer advances the seconds, minutes and hours held in
 * a CallCollection, publishes that collection through the Prism event aggregator, then re-arms
 * itself for another second.
 */
using Prism.Events;
using welvorix.core;
using System;
using System.Threading;
using welvorix.services.interfaces;
 
namespace welvorix.business
{

    public class CallCollectionRecordTimer : CallBaseTimer
    {
        private const int ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1000;
        ICallControl _callControl;
        IEventAggregator _ea;

        public CallCollectionRecordTimer(ICallControl callControl, IEventAggregator ea, CallCollection cc)
        {
            _callControl = callControl;
            _ea = ea;
            // A period of -1 makes the timer fire only once, so ticks cannot overlap and each tick
            // re-arms the timer itself.
            _Timer = new Timer((c) => TimerElapsed(new CallCollectionRecordTimerData(cc,null)), null, ONE_SECOND_TIME_INTERVAL_MILLISECONDS, -1);
        }

        private void TimerElapsed(object state)
        {
            try
            {
                CallCollection c = ((CallCollectionRecordTimerData)state)._cc;
                c.count++;
                // count holds seconds within the minute, e.g. 59 becomes 60, so minutes rises by
                // one and count and seconds become 0.
                if (c.count == 60)
                {
                    c.minutes += 1;
                    c.count = 0;
                }
                if (c.minutes == 60)
                {
                    c.hours += 1;
                    c.minutes = 0;
                }
                c.seconds = c.count;

                _ea.GetEvent<CallConnectionRecordTimerNotification>().Publish(c);
                // This runs only after a successful publish, so an exception earlier in the tick
                // stops further ticks.
                _Timer?.Change(ONE_SECOND_TIME_INTERVAL_MILLISECONDS, -1);
            }
            catch (Exception) { };
        }
            
    }
}
