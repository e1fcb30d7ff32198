namespace welvorix.core.Models;

/// <summary>
/// An incoming file offer, shown with Deny and Accept buttons (MessageDetailTablet.axaml).
/// </summary>
public class FileTransfer
{
    public string Info { get; set; }
    public DateTime FormattedDate { get; set; }
}
