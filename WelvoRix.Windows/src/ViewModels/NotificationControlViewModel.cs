/*
 * Holds notification text for binding and offers two actions that, after a half-second delay, show
 * a success or an error toast through the injected notification manager.
 */
using Prism.Mvvm;
using System.Threading.Tasks;
using Notifications.Wpf.Core;

namespace WelvoRix.Windows.ViewModels
{
    public class NotificationControlViewModel : BindableBase
    {
        private readonly INotificationManager nManager;

        public string Title { get; set; }
        public string Message { get; set; }
        public string AccountName { get; set; }
        public string Account{ get; set; }

        public NotificationControlViewModel(INotificationManager manager)
        {
            nManager = manager;
        }

        async public void Ok()
        {
            await Task.Delay(500);
#pragma warning disable 4014
            nManager.ShowAsync(new NotificationContent { Title = "Success", Message = "Okay button clicked" });
#pragma warning restore 4014
        }

        async public void Cancel()
        {
            await Task.Delay(500);
#pragma warning disable 4014
            nManager.ShowAsync(new NotificationContent { Title = "Error!", Message = "Cancel button was clicked!", Type = NotificationType.Error });
#pragma warning restore 4014
        }
    }
}
