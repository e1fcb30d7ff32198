/*
 * Lists the chat operations this layer calls: sending text, group text, files and reactions, and
 * joining, leaving or discovering rooms for a profile.
 */
using System.Threading.Tasks;
using welvorix.core;

namespace welvorix.avalonia
{
    public interface IXmppMessageUtility
    {
        /// <summary>
        /// Because summary is passed by ref, an implementation may replace the caller's
        /// MessageSummary variable with another instance.
        /// </summary>
        void SendMessage(string message, ref MessageSummary summary);
        void SendGroupMessage(string message, ref MessageSummary summary);
        Task SendFileAsync(int profileId, string jid, string filePath, MessageSummary summary, string? bodyText = null, System.Threading.CancellationToken cancellationToken = default);
        void SendReaction(TextMessage message, MessageSummary summary, string emoji);
        void JoinRoom(int profileId, string roomJid, string nick);
        void LeaveRoom(int profileId, string roomJid);
        void DiscoverRooms(int profileId, string server);
    }
}
