/*
 * Prism PubSubEvent types for app-wide signals. Classes with no type argument carry no data. The
 * others carry a presence state, a bool, or a small info class whose strings start empty rather
 * than null.
 */
using Prism.Events;

namespace welvorix.core
{
    public class ToggleDrawerEvent : PubSubEvent { }
    public class CloseDrawerEvent : PubSubEvent { }

    public class PresenceChangedEvent : PubSubEvent<PresenceState> { }

    /// <summary>Event to set presence status via XMPP.</summary>
    public class SetPresenceEvent : PubSubEvent<SetPresenceInfo> { }

    /// <summary>
    /// Carrier for SetPresenceEvent data.
    /// </summary>
    public class SetPresenceInfo
    {
        public string Status { get; set; } = string.Empty;
    }

    /// <summary>Event to show or hide the presence screen overlay.</summary>
    public class ShowPresenceScreenEvent : PubSubEvent<bool> { }
    /// <summary>
    /// Carries the contact Jid, the file name, a MessageType status and the profile id for a file
    /// transfer update.
    /// </summary>
    public class FileTransferStatusEvent : PubSubEvent<FileTransferStatusInfo> { }

    /// <summary>
    /// Carrier for FileTransferStatusEvent data.
    /// </summary>
    public class FileTransferStatusInfo
    {
        public string Jid { get; set; } = string.Empty;
        public string Filename { get; set; } = string.Empty;
        public MessageType Status { get; set; }
        public int ProfileId { get; set; }
    }

    public class ResetAppEvent : PubSubEvent { }

    public class FileUploadProgressEvent : PubSubEvent<FileUploadProgressInfo> { }

    /// <summary>
    /// Reports upload progress in bytes, using long so files over 2 GB fit. IsComplete and
    /// IsCancelled are separate flags, so a subscriber must check both.
    /// </summary>
    public class FileUploadProgressInfo
    {
        public string Jid { get; set; } = string.Empty;
        public string Filename { get; set; } = string.Empty;
        public long BytesSent { get; set; }
        public long TotalBytes { get; set; }
        public bool IsComplete { get; set; }
        public bool IsCancelled { get; set; }
    }
}
