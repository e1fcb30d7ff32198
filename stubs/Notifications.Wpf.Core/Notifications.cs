// Stands in for Notifications.Wpf.Core: NotificationManager shows a NotificationContent (title, message, type)
// for a while, in the NotificationArea of that name if one is open, else in a small window at the bottom right
// of the screen.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Notifications.Wpf.Core
{
    public enum NotificationType
    {
        Information,
        Success,
        Warning,
        Error
    }

    public class NotificationContent
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public NotificationType Type { get; set; }
    }

    public interface INotificationManager
    {
        Task ShowAsync(object content, string areaName = "", TimeSpan? expirationTime = null);
    }

    public class NotificationManager : INotificationManager
    {
        private static readonly TimeSpan DefaultExpiration = TimeSpan.FromSeconds(5);

        public Task ShowAsync(object content, string areaName = "", TimeSpan? expirationTime = null)
        {
            var dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            return dispatcher.InvokeAsync(() => Show(content, areaName, expirationTime ?? DefaultExpiration)).Task;
        }

        private static void Show(object content, string areaName, TimeSpan expiration)
        {
            var item = new ContentControl { Content = Text(content), Margin = new Thickness(4) };
            var area = Controls.NotificationArea.Find(areaName);
            if (area != null)
            {
                area.Items.Add(item);
                After(expiration, () => area.Items.Remove(item));
                return;
            }
            var window = new Window
            {
                Content = item,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                ShowInTaskbar = false,
                Topmost = true,
                ShowActivated = false
            };
            window.Loaded += (s, e) =>
            {
                window.Left = SystemParameters.WorkArea.Right - window.ActualWidth;
                window.Top = SystemParameters.WorkArea.Bottom - window.ActualHeight;
            };
            window.Show();
            After(expiration, window.Close);
        }

        /// <summary>
        /// A NotificationContent is shown as plain text, with "Type: Title" above the message,
        /// where Notifications.Wpf.Core draws a card styled and coloured by its type.
        /// </summary>
        private static object Text(object content)
            => content is NotificationContent n ? $"{n.Type}: {n.Title}{Environment.NewLine}{n.Message}" : content;

        private static void After(TimeSpan delay, Action action)
        {
            var timer = new DispatcherTimer { Interval = delay };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                action();
            };
            timer.Start();
        }
    }
}

namespace Notifications.Wpf.Core.Controls
{
    /// <summary>A place in a window where notifications for its name appear.</summary>
    public class NotificationArea : ItemsControl
    {
        private static readonly List<WeakReference<NotificationArea>> _areas = new List<WeakReference<NotificationArea>>();

        public NotificationArea()
        {
            _areas.Add(new WeakReference<NotificationArea>(this));
        }

        internal static NotificationArea Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            _areas.RemoveAll(w => !w.TryGetTarget(out _));
            return _areas.Select(w => w.TryGetTarget(out var a) ? a : null)
                .FirstOrDefault(a => a != null && a.Name == name && a.IsLoaded);
        }
    }
}
