/*
 * Base event holding an EventId and two flags: whether it should be processed as a task, and
 * whether it is complete. The one-argument constructor turns processing on; both constructors
 * start the event incomplete, and the setters change either flag later.
 */
namespace WelvoRix.Core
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

        public EventId Id() { return mId; }
        public bool ProcessTask() { return mProcessTask; }
        public void SetProcessTask(bool p) { mProcessTask = p; }
        public bool Complete() { return mComplete; }
        public void MarkComplete(bool c) { mComplete = c; }
    }
}
