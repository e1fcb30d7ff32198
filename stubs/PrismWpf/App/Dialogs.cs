// Stands in for Prism's dialog service (Prism.Services.Dialogs): the view registered under a dialog name is
// shown in a window (the one registered under the window name, else the default dialog window), its view
// model (IDialogAware) gets the parameters, and its RequestClose closes the window and hands the result to
// the caller's callback.
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Prism.Common;
using Prism.Ioc;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
        New = 8   // the WPF app's menus also handle a New result
    }

    public interface IDialogParameters
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
    }

    public class DialogParameters : IDialogParameters, IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public T GetValue<T>(string key) => _entries.FirstOrDefault(e => e.Key == key).Value is T value ? value : default;

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult() : this(ButtonResult.None) { }

        public DialogResult(ButtonResult result) : this(result, new DialogParameters()) { }

        public DialogResult(ButtonResult result, IDialogParameters parameters)
        {
            Result = result;
            Parameters = parameters;
        }

        public IDialogParameters Parameters { get; }

        public ButtonResult Result { get; }
    }

    public interface IDialogAware
    {
        string Title { get; }
        event Action<IDialogResult> RequestClose;
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
    }

    public interface IDialogWindow
    {
        object Content { get; set; }
        void Close();
        Window Owner { get; set; }
        void Show();
        bool? ShowDialog();
        object DataContext { get; set; }
        event RoutedEventHandler Loaded;
        event EventHandler Closed;
        event CancelEventHandler Closing;
        IDialogResult Result { get; set; }
        Style Style { get; set; }
    }

    /// <summary>The window a dialog is shown in when no other is named; its title follows the view model's.</summary>
    public class DialogWindow : Window, IDialogWindow
    {
        public DialogWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SetBinding(TitleProperty, new Binding(nameof(IDialogAware.Title)));
        }

        public IDialogResult Result { get; set; }
    }

    public interface IDialogService
    {
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName);
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName);
    }

    public class DialogService : IDialogService
    {
        private readonly IContainerExtension _container;

        public DialogService(IContainerExtension container)
        {
            _container = container;
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
            => ShowDialogInternal(name, parameters, callback, false, null);

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
            => ShowDialogInternal(name, parameters, callback, false, windowName);

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
            => ShowDialogInternal(name, parameters, callback, true, null);

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName)
            => ShowDialogInternal(name, parameters, callback, true, windowName);

        private void ShowDialogInternal(string name, IDialogParameters parameters, Action<IDialogResult> callback, bool isModal, string windowName)
        {
            parameters ??= new DialogParameters();
            var window = (IDialogWindow)(string.IsNullOrEmpty(windowName)
                ? _container.Resolve(typeof(IDialogWindow))
                : _container.Resolve(typeof(IDialogWindow), windowName));

            var view = _container.Resolve(typeof(object), name);
            MvvmHelpers.AutowireViewModel(view);
            if (!(view is FrameworkElement dialogView) || !(dialogView.DataContext is IDialogAware viewModel))
            {
                // Prism throws NullReferenceException in this case; this stub throws
                // InvalidOperationException instead.
                throw new InvalidOperationException($"The dialog {name} has no view model that implements IDialogAware.");
            }
            // Prism also sets the window's Style from the view's Dialog.WindowStyle; no style is
            // taken from the view here.
            window.Content = dialogView;
            window.DataContext = viewModel;

            Action<IDialogResult> requestClose = result =>
            {
                window.Result = result;
                window.Close();
            };
            CancelEventHandler closing = (s, e) =>
            {
                if (!viewModel.CanCloseDialog())
                {
                    e.Cancel = true;
                }
            };
            viewModel.RequestClose += requestClose;
            window.Closing += closing;
            EventHandler closed = null;
            closed = (s, e) =>
            {
                window.Closed -= closed;
                window.Closing -= closing;
                viewModel.RequestClose -= requestClose;
                viewModel.OnDialogClosed();
                window.Result ??= new DialogResult();
                callback?.Invoke(window.Result);
                window.DataContext = null;
                window.Content = null;
            };
            window.Closed += closed;

            viewModel.OnDialogOpened(parameters);

            // Prism makes the active window the owner; this stub uses the main window instead, and
            // only when it is loaded and is not the dialog window itself.
            var main = Application.Current?.MainWindow;
            if (main != null && !ReferenceEquals(main, window) && main.IsLoaded)
            {
                window.Owner = main;
            }
            if (isModal)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
        }
    }
}
