/*
 * Counts a call's recording time: a one-shot timer fires every second, advances the seconds,
 * minutes and hours on the call's display entry, publishes that entry through the event
 * aggregator, then re-arms itself.
 */
using Prism.Events;
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Threading;

namespace welvorix.business;
public class RecordTimer : CallBaseTimer
{
    private ICallControl _callControl;
    private IEventAggregator _ea;
    private const int ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1000;

    public RecordTimer(ICallControl callControl, IEventAggregator ea, int callId)
    {
        _callControl = callControl;
        _ea = ea;
        // A due time of 1000 ms with an infinite period fires once, so ticks never overlap.
        _Timer = new System.Threading.Timer(c =>
        {
            TimerElapsed(new RecordCallTimerData(callId, null));
        }, null, ONE_SECOND_TIME_INTERVAL_MILLISECONDS, Timeout.Infinite);
    }

    private void TimerElapsed(object state)
    {
        try
        {
            RecordCallTimerData rctd = (RecordCallTimerData)state;

            CallDisplayInfo cdi = null;
            cdi = _callControl.CallDisplayList.FindItem(rctd._callId);
            cdi.recordCount++;
            // For example, a count of 59 becomes 60, so minutes go up by one and the count resets
            // to 0.
            if (cdi.recordCount == 60)
            {
                cdi.recordMinutes++;
                cdi.recordCount = 0;
            }
            if (cdi.recordMinutes == 60)
            {
                cdi.recordHours++;
                cdi.recordMinutes = 0;
            }
            cdi.recordSeconds = cdi.recordCount;
            _ea.GetEvent<RecordCallTimerNotification>().Publish(cdi);
            // If any earlier step throws, the empty catch skips this re-arm and ticking stops.
            _Timer?.Change(ONE_SECOND_TIME_INTERVAL_MILLISECONDS, Timeout.Infinite);
        }
        catch (Exception)
        {
        }
    }
}
