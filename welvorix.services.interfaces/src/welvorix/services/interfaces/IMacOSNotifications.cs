/*
 * Shows macOS notifications for an incoming call or an incoming message.
 */
using welvorix.core;

namespace welvorix.services.interfaces
{
public interface IMacOSNotifications
{
    void ShowIncomingCallNotification(CallDisplayInfo info);
    void ShowIncomingMessageNotification(MessageSummary message);
}
}
