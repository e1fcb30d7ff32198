namespace welvorix.core.Models;

/// <summary>
/// A status note in a conversation, shown centred in italics (MessageDetailTablet.axaml).
/// </summary>
public class StatusMessage
{
    public string Message { get; set; }
}
