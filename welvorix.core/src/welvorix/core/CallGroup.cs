/*
 * Pairs a primary call number with a set of call numbers that starts empty.
 */
namespace WelvoRix.Core
{
    public class CallGroup
    {
        public HashSet<int> mGroup;
        public int primaryCall;
        public  int tagged;

        public CallGroup(int p)
        {
            mGroup = new HashSet<int>();
            primaryCall = p;
        }
    }

}
