/*
 * Drives a call's elapsed-time counters with one-shot one-second timers that re-arm themselves at
 * the end of each tick, so ticks are scheduled one after another rather than on a fixed period.
 * Each tick advances the shared CallCollection's count, minutes and hours fields and publishes the
 * same object through the Prism event aggregator. The two classes differ only in the data wrapper
 * they build and the event type they publish.
 */
using System;
using System.Threading;
using Prism.Events;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public class CallCollectionRecordTimer : CallBaseTimer
    {
        private ICallControl _callControl;
        private IEventAggregator _ea;
        private const int ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1000;

        public CallCollectionRecordTimer(ICallControl callControl, IEventAggregator ea, CallCollection cc)
        {
            _callControl = callControl;
            _ea = ea;
            // A due time of 1000 ms with an infinite period fires once. The callback ignores the
            // timer's null state and wraps the captured cc itself, and TimerElapsed re-arms the
            // timer.
            _Timer = new Timer(c => TimerElapsed(new CallCollectionRecordTimerData(cc, null)), null, ONE_SECOND_TIME_INTERVAL_MILLISECONDS, Timeout.Infinite);
        }

        private void TimerElapsed(object state)
        {
            try
            {
                CallCollection cc = ((CallCollectionRecordTimerData)state)._cc;

                // Seconds roll into minutes at 60: a count of 59 becomes 60, so minutes rises by
                // one and count resets to 0, which seconds then mirrors.
                cc.count++;
                if (cc.count == 60)
                {
                    cc.minutes++;
                    cc.count = 0;
                }

                if (cc.minutes == 60)
                {
                    cc.hours++;
                    cc.minutes = 0;
                }
                cc.seconds = cc.count;

                _ea.GetEvent<CallConnectionRecordTimerNotification>().Publish(cc);

                // Re-arming happens only after a successful publish. An exception earlier in the
                // body skips this line, so the timer does not fire again.
                _Timer?.Change(ONE_SECOND_TIME_INTERVAL_MILLISECONDS, Timeout.Infinite);
            }
            catch (Exception)
            {

            }
        }
    }

    public class CallCollectionTimer : CallBaseTimer
    {
        private ICallControl _callControl;
        private IEventAggregator _ea;
        private const int ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1000;

        public CallCollectionTimer(ICallControl callControl, IEventAggregator ea, CallCollection cc)
        {
            _callControl = callControl;
            _ea = ea;
            _Timer = new Timer(c => TimerElapsed(new CallCollectionTimerData(cc, null)), null, ONE_SECOND_TIME_INTERVAL_MILLISECONDS, Timeout.Infinite);
        }

        private void TimerElapsed(object state)
        {
            try
            {
                CallCollection cc = ((CallCollectionTimerData)state)._cc;

                cc.count++;
                if (cc.count == 60)
                {
                    cc.minutes++;
                    cc.count = 0;
                }

                if (cc.minutes == 60)
                {
                    cc.hours++;
                    cc.minutes = 0;
                }
                cc.seconds = cc.count;

                _ea.GetEvent<CallConnectionTimerNotification>().Publish(cc);

                _Timer?.Change(ONE_SECOND_TIME_INTERVAL_MILLISECONDS, Timeout.Infinite);
            }
            catch (Exception)
            {

            }
        }
    }
}
