namespace welvorix.avalonia.Services;

/// <summary>
/// Saves the photos of incoming XMPP vCards as contact avatars; it works from its constructor's
/// subscription, so it only has to be resolved once.
/// </summary>
public interface IXmppVcardService
{
}
