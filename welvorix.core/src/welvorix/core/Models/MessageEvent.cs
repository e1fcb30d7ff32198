namespace welvorix.core.Models;

/// <summary>
/// A plain text event in a conversation, shown as a text bubble (MessageDetailTablet.axaml).
/// </summary>
public class MessageEvent
{
    public string Message { get; set; }
}
