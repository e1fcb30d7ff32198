namespace welvorix.core
{
    /// <summary>
    /// Carries one message's text and the remote and local address, user name and display name as
    /// public fields. The seven-argument constructor fills everything except mContentType, which
    /// stays empty unless set afterwards. The parameterless constructor leaves every field as an
    /// empty string.
    /// </summary>
    public class TextMessageInfo
    {
        public string mText = string.Empty;
        public string mRemoteAor = string.Empty;
        public string mRemoteUser = string.Empty;
        public string mRemoteDisplayName = string.Empty;

        public string mLocalAor = string.Empty;
        public string mLocalUser = string.Empty;
        public string mLocalDisplayName = string.Empty;

        public string mContentType = string.Empty;

        public TextMessageInfo(string text, string remoteAor, string remoteUser, string remoteDisplayName, string localAor, string localUser, string localDisplayName)
        {
            mText = text;
            mRemoteAor = remoteAor;
            mRemoteUser = remoteUser;
            mRemoteDisplayName = remoteDisplayName;

            mLocalAor = localAor;
            mLocalUser = localUser;
            mLocalDisplayName = localDisplayName;

        }

        public TextMessageInfo()
        {

        }
    }

}
