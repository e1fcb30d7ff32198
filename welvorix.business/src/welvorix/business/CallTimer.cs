/*
 * Counts elapsed time for one call and publishes it each second. The constructor arms a one-shot
 * timer for one second. Each tick advances the call's display info in place, publishes it, and
 * rearms the timer for one more second, so ticks cannot overlap. If the call is no longer in the
 * display list, the tick returns before rearming and the timer stops.
 */
using System;
using System.Linq;
using System.Threading;
using Prism.Events;
using Microsoft.Extensions.Logging;
using welvorix.core;
using welvorix.services.interfaces;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Navigation.Regions;

namespace welvorix.business
{
		public class CallTimer: CallBaseTimer
		{
			ICallControl _callControl;
			IEventAggregator _ea;
			const int ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1000;
			public CallTimer(ICallControl callControl,IEventAggregator ea,int callId)
			{
				_callControl = callControl;
				_ea = ea;
				_Timer = new System.Threading.Timer(new TimerCallback((c) => {
					TimerElapsed(new InCallTimerData(callId,null));
				}),null,ONE_SECOND_TIME_INTERVAL_MILLISECONDS,System.Threading.Timeout.Infinite);
			}

			private void TimerElapsed(Object state)
			{
				try {
					InCallTimerData cd = (InCallTimerData)state;
					CallDisplayInfo ci = _callControl.CallDisplayList.FindItem(cd._callId);
					if  (ci == null)
						return;
					// count rolls into minutes and minutes into hours. For example, count 59 with
					// minutes 59 becomes count 0, minutes 0 and hours plus one; hours never wrap.
					ci.count ++;
					if (ci.count == 60)	{
						ci.minutes ++;
						ci.count = 0;
					}
					if (ci.minutes == 60) {
						ci.hours ++;
						ci.minutes = 0;
					}

					ci.seconds =  ci.count;

					_ea.GetEvent<IncallTimerNotification>().Publish(ci);
				
					if(_Timer != null) _Timer.Change(ONE_SECOND_TIME_INTERVAL_MILLISECONDS,System.Threading.Timeout.Infinite);

					// Video stats are taken for the first call id only.
					if (ci.videoActive) {
						InteropVideoStats vi = new InteropVideoStats();

						_callControl.CheckRenderRate(ci.callId.First(),ref vi);
						vi.callId = ci.callId.First();

						_ea.GetEvent<VideoStatsNotification>().Publish(vi);
					}
				}
				catch(Exception e) {
				} 
			}
		}
}
