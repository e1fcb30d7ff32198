/*
 * Declares the dialog contracts. A dialog's view model implements IDialogAware: it receives an
 * IDialogParameters bag when opened, answers whether it may close, is told when it has closed, and
 * exposes a close listener. IDialogService opens dialogs by name through two overload families,
 * ShowDialog and Show, each optionally taking parameters, a callback and a window name. The
 * callback receives an IDialogResult that pairs a ButtonResult with a parameters bag.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Dialogs
{
    public interface IDialogAware
    {
        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);

        DialogCloseListener RequestClose { get; }
    }

    public interface IDialogParameters : IEnumerable<KeyValuePair<string, object>>
    {
        int Count { get; }

        IEnumerable<string> Keys { get; }

        object this[string key] { get; }

        void Add(string key, object value);

        bool ContainsKey(string key);

        /// <summary>
        /// GetValue returns the value directly, while TryGetValue reports through its bool result
        /// whether a value was obtained.
        /// </summary>
        T GetValue<T>(string key);

        bool TryGetValue<T>(string key, out T value);
    }

    public static class KnownDialogParameters
    {
        public const string CloseOnNavigation = "Prism_Close_On_Navigation";
        public const string XamlParam = "Prism_Xaml_Param";
        public const string ShowInline = "Prism_Show_Inline";

        public const string WindowName = "WindowName";
    }

    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }

        ButtonResult Result { get; }
    }

    public enum ButtonResult
    {
        /// <summary>
        /// None is 0, so it is the value of a ButtonResult that was never assigned, as in
        /// default(ButtonResult).
        /// </summary>
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7
    }

    public interface IDialogService
    {
        void ShowDialog(string name);

        void ShowDialog(string name, Action<IDialogResult> callback);

        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName);

        void Show(string name);

        void Show(string name, Action<IDialogResult> callback);

        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback, string windowName);
    }

    public interface IDialogWindow
    {

        IDialogResult Result { get; set; }
    }
}
