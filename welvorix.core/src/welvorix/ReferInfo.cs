/*
 * Holds a refer-to string, a referred-by string and an integer call id. Only the two strings are
 * readable from outside the class, through public getters.
 */
namespace WelvoRix
{
    public class ReferInfo
    {
        // members
        private string mReferTo;
        private string mReferredBy; 
        private int mCallId;

        private ReferInfo(string referTo, string referredBy, int callId)
        {
            mReferTo = referTo;
            mReferredBy = referredBy;
            mCallId = callId;
        }

        public string ReferTo()
        {
            return mReferTo;
        }

        public string ReferredBy()
        {
            return mReferredBy;
        }

        private int CallId()
        {
            return mCallId;
        }

        /// <summary>
        /// The call id is the only value that can change after construction.
        /// </summary>
        private void SetCallId(int callId)
        {
            mCallId = callId;
        }
    }
}
