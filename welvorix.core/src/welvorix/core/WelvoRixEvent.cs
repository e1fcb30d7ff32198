/*
 * Base event that holds an EventId plus two flags. The first says whether the event's task is to
 * be processed; it is true unless the two-argument constructor passes false. The second says
 * whether the event is complete; it starts false. SetProcessTask and MarkComplete change the
 * flags.
 */
namespace welvorix.core
{
    public class WelvoRixEvent
    {
        private EventId mId;
        private bool mProcessTask;
        private bool mComplete;

        public WelvoRixEvent(EventId id)
        {
            mId = id;
            mProcessTask = true;
            mComplete = false;
        }

        public WelvoRixEvent(EventId id, bool process)
        {
            mId = id;
            mProcessTask = process;
            mComplete = false;
        }

        public EventId Id()
        {
            return mId;
        }

        public bool ProcessTask()
        {
            return mProcessTask;
        }
        public void SetProcessTask(bool p)
        {
            mProcessTask = p;
        }

        public bool Complete()
        {
            return mComplete;
        }

        public void MarkComplete(bool c)
        {
            mComplete = c;
        }
    }
}
