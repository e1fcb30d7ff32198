/*
 * Sends or builds text messages: SendMessage takes the MessageSummary by ref, and ConstructMessage
 * returns a long.
 */
using welvorix.core;

namespace welvorix.services.interfaces
{
public interface IMessageUtility
{
    void SendMessage(string message, ref MessageSummary summary, string contentType=null);
    long ConstructMessage(string text, TextMessageNumberDetail tnd, MessageSummary summary, string contentType=null);
}
}
