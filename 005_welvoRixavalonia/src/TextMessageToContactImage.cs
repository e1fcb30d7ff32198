namespace welvorix.avalonia;

/// <summary>
/// The new-message contact list names ContactIdToImageConverter by this key: the contact's
/// picture from its ContactId.
/// </summary>
public class TextMessageToContactImage : ContactIdToImageConverter
{
}
