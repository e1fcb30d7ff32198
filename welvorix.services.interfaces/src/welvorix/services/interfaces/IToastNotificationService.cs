/*
 * Contract for showing toast notifications for incoming calls and incoming messages.
 */
namespace welvorix.services.interfaces;

using welvorix.core;

public interface IToastNotificationService
{
    void ShowIncomingCallToastNotification(CallDisplayInfo info);
    void ShowIncomingMessageToastNotification(MessageSummary message);
}
