using System.Threading;

namespace WelvoRix.Core
{
    /// <summary>
    /// Base for call timers; subclasses create _Timer, and StopTimer releases it.
    /// </summary>
    public class CallBaseTimer
    {
        protected Timer? _Timer;

        /// <summary>
        /// Can be called more than once: after the first call _Timer is null and later calls do
        /// nothing.
        /// </summary>
        public void StopTimer()
        {
            if (_Timer != null)
            {
                _Timer.Dispose();
                // Cleared after disposal so a stopped timer is never disposed twice or used again.
                _Timer = null;
            }
        }
    }

    // needed to recreate the messaging target and person model
    // when Recents calls are clicked on
    public class CallDetailMenuInfo
    {
        /// <summary>
        /// Both start out null; callers must check before use, since a Recents entry may have no
        /// matching contact.
        /// </summary>
        public PersonModel? Contact {  get; set; } = null;
        public PersonDetail? ContactNumber { get; set; } =null;
    }

    // support for launching callTimer from InCall screen
    // in a worker thread
    public class InCallTimerData
    {
        public int _callId;
        public Timer? _incalltimer;

        /// <summary>
        /// Links a running timer to its call so it can be found and stopped when that call ends.
        /// </summary>
        public InCallTimerData(int callId, Timer t)
        {
            _callId = callId;
            _incalltimer = t;
        }
    }

    public class RecordCallTimerData
    {
        public int _callId;
        public Timer? _recordtimer;

        public RecordCallTimerData(int callId, Timer t)
        {
            _callId = callId;
            _recordtimer = t;
        }
    }
}
