/*
 * Counts elapsed call time once per second and publishes the updated CallCollection through the
 * Prism event aggregator. Each class arms a one-shot System.Threading.Timer that first fires after
 * 1000 ms. Every tick advances the counters on the CallCollection passed to the constructor,
 * publishes it, and then re-arms the timer for another single shot. The two classes run the same
 * logic and differ only in the event type they publish, so subscribers can tell a recording clock
 * from a call clock.
 */
using System;
using System.Threading;
using Prism.Events;
using welvorix.core;

namespace welvorix.services.interfaces
{
public class CallCollectionRecordTimer : CallBaseTimer
{
    ICallControl		_callControl = null;
    IEventAggregator	_ea;
    const int			ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1000;

    public CallCollectionRecordTimer(ICallControl callControl, IEventAggregator ea, CallCollection cc)
    {
        _callControl = callControl;
        _ea = ea;

        // A period of Timeout.Infinite makes this a single shot; the ticks repeat only because
        // TimerElapsed calls Change at its end.
        _Timer = new System.Threading.Timer((c) =>
        {
            TimerElapsed(new CallCollectionRecordTimerData(cc, null));
        }, null, ONE_SECOND_TIME_INTERVAL_MILLISECONDS, Timeout.Infinite);
    }

    void TimerElapsed(object state)
    {
        try
        {
            CallCollectionRecordTimerData tm = (CallCollectionRecordTimerData)state;
            if (tm == null)
                return;

            CallCollection c = tm._cc;
            // Rollover example: with count 59 and minutes 59, count becomes 60, so minutes becomes
            // 60 and count 0; then hours goes up by one and minutes becomes 0, so seconds is
            // published as 0.
            ++c.count;
            if (c.count == 60)
            {
                ++c.minutes;
                c.count = 0;
            }
            if (c.minutes == 60)
            {
                ++c.hours;
                c.minutes = 0;
            }

            c.seconds = c.count;

            _ea.GetEvent<CallConnectionRecordTimerNotification>().Publish(c);

            _Timer?.Change(ONE_SECOND_TIME_INTERVAL_MILLISECONDS, Timeout.Infinite);
        }
        catch (Exception e)
        {
        }
    }
}

public class CallCollectionTimer : CallBaseTimer
{
    ICallControl		_callControl = null;
    IEventAggregator	_ea;
    const int			ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1000;

    public CallCollectionTimer(ICallControl callControl, IEventAggregator ea, CallCollection cc)
    {
        _callControl = callControl;
        _ea = ea;

        _Timer = new System.Threading.Timer((c) =>
        {
            TimerElapsed(new CallCollectionTimerData(cc, null));
        }, null, ONE_SECOND_TIME_INTERVAL_MILLISECONDS, Timeout.Infinite);
    }

    void TimerElapsed(object state)
    {
        try
        {
            CallCollectionTimerData tm = (CallCollectionTimerData)state;
            if (tm == null)
                return;

            CallCollection c = tm._cc;
            ++c.count;
            if (c.count == 60)
            {
                ++c.minutes;
                c.count = 0;
            }
            if (c.minutes == 60)
            {
                ++c.hours;
                c.minutes = 0;
            }

            c.seconds = c.count;

            _ea.GetEvent<CallConnectionTimerNotification>().Publish(c);

            _Timer?.Change(ONE_SECOND_TIME_INTERVAL_MILLISECONDS, Timeout.Infinite);
        }
        catch (Exception e)
        {
        }
    }
}
}
