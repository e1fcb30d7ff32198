/*
 * Counts one call's elapsed time in seconds, minutes and hours, and publishes the updated call
 * record once per second. The timer fires once per arming, and each tick arms it again after
 * publishing, so ticks do not overlap. While video is active, each tick also reads render
 * statistics for the call's first id and publishes them.
 */
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using Prism.Events;
using System;
using System.Linq;
using System.Threading;

namespace WelvoRix.Business
{
    public class CallTimer:CallBaseTimer
    {
        private ICallControl _callControl;
        private IEventAggregator _ea;
        private const int ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1000;

        public CallTimer(ICallControl callControl,IEventAggregator ea, int callId)
        {
            _callControl = callControl;
            _ea = ea;
            // The timer's state argument is ignored, because every tick builds its data from the
            // captured callId. A period of -1 turns off repeating, so TimerElapsed schedules the
            // next tick itself.
            _Timer = new Timer(c => TimerElapsed(new InCallTimerData(callId, null)), null, ONE_SECOND_TIME_INTERVAL_MILLISECONDS, -1);
        }

        private void TimerElapsed(object state)
        {
            try
            {
                
                InCallTimerData data = (InCallTimerData)state;
                CallDisplayInfo call = _callControl.CallDisplayList.FindItem(data._callId);
               
                // count holds the seconds and rolls over at 60 into minutes, which roll over into
                // hours at 60. For example, 0 h 59 min 59 s becomes 1 h 0 min 0 s on the next
                // tick.
                call.count = call.count + 1;
                if (call.count == 60)
                {
                    call.minutes = call.minutes + 1;
                    call.count = 0;
                }
                if (call.minutes == 60)
                {
                    call.hours = call.hours + 1;
                    call.minutes = 0;
                }
                call.seconds = call.count;
                _ea.GetEvent<IncallTimerNotification>().Publish(call);
                // An exception thrown before this call skips the re-arm, and the timer stops
                // ticking.
                _Timer?.Change(ONE_SECOND_TIME_INTERVAL_MILLISECONDS, -1);

                if (call.videoActive == true)
                {
                    InteropVideoStats videostats = new InteropVideoStats();
                    _callControl.CheckRenderRate(call.callId.First(), ref videostats);
                    videostats.callId = call.callId.First();
                    _ea.GetEvent<VideoStatsNotification>().Publish(videostats);
                }
            }
            catch(Exception e)
            {
            }
        }
            
    }
}
