/*
 * Carries one text message across the C#/C++ boundary as plain public fields: the message text,
 * plus an AOR, a user name and a display name for both the remote and the local party. The
 * seven-argument constructor fills every field, and the empty one leaves all of them null.
 */
using System.ComponentModel.DataAnnotations;


namespace WelvoRix
{
    // object for exchange between C# and C++
    public class TextMessageInfo
    {
        public string mText;
        public string mRemoteAor;
        public string mRemoteUser;
        public string mRemoteDisplayName;
        public string mLocalAor;
        public string mLocalUser;
        public string mLocalDisplayName;

        public TextMessageInfo(string text, string remoteAor, string remoteUser, string remoteDisplayName,
             string localAor, string localUser, string localDisplayName)
        {
            mText = text;
            mRemoteAor = remoteAor;
            mRemoteUser = remoteUser;
            mRemoteDisplayName = remoteDisplayName;
            mLocalAor = localAor;
            mLocalUser = localUser;
            mLocalDisplayName = localDisplayName;
        }

        public TextMessageInfo() { }
    }
}
