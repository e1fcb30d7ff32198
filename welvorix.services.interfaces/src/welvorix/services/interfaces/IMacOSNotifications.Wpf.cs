/*
 * Contract for showing incoming call and incoming message notifications on macOS.
 */
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface IMacOSNotifications
    {
        void ShowIncomingCallNotification(CallDisplayInfo info);

        void ShowIncomingMessageNotification(MessageSummary message);
    }
}
