/*
 * Contract for sending a message with its summary passed by ref, and for building a message, which
 * returns a long.
 */
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface IMessageUtility
    {
        void SendMessage(string message, ref MessageSummary summary);

        long ConstructMessage(string text, TextMessageNumberDetail tnd, MessageSummary summary);
    }
}
