/*
 * Contract for toast notifications of incoming calls and incoming messages.
 */
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface IToastNotificationService
    {
        void ShowIncomingCallToastNotification(CallDisplayInfo info);

        void ShowIncomingMessageToastNotification(MessageSummary message);
    }
}
