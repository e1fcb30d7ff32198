/*
 * Holds dialog parameters as an ordered list of key/value pairs, pairs a button choice with such
 * parameters as a dialog result, and relays a dialog's close request to one callback. The
 * parameters allow duplicate keys, and each lookup scans the list in insertion order.
 * DialogCloseListener starts with no callback, so Invoke does nothing before Subscribe or after
 * Unsubscribe; the dialog service subscribes before showing and unsubscribes once the window has
 * closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Dialogs
{
    public class DialogParameters : IDialogParameters
    {
        /// <summary>
        /// A list rather than a dictionary keeps insertion order and lets Add store the same key
        /// twice without throwing; Count includes both entries.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> _entries = new();

        public int Count => _entries.Count;

        public IEnumerable<string> Keys => _entries.Select(e => e.Key);

        /// <summary>
        /// Returns the first entry with the key; for a missing key FirstOrDefault yields a default
        /// pair whose Value is null.
        /// </summary>
        public object? this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public void Add(string key, object value) => _entries.Add(new(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        /// <summary>
        /// Only the first entry with the key is checked: if its value is not a T the result is
        /// default, even when a later duplicate is a T.
        /// </summary>
        public T? GetValue<T>(string key)
        {
            foreach (var entry in _entries)
                if (entry.Key == key)
                    return entry.Value is T val ? val : default;
            return default;
        }

        /// <summary>
        /// Unlike GetValue, this keeps scanning past entries whose value is not a T, so with "a"=1
        /// added before "a"="x", TryGetValue&lt;string&gt;("a") returns "x" and true while
        /// GetValue&lt;string&gt;("a") returns null.
        /// </summary>
        public bool TryGetValue<T>(string key, out T? value)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key == key && entry.Value is T val)
                {
                    value = val;
                    return true;
                }
            }
            value = default;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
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

    public sealed class DialogCloseListener
    {
        /// <summary>
        /// Holds at most one callback; Subscribe replaces any earlier one rather than adding to it.
        /// </summary>
        private Action<IDialogResult>? _callback;

        /// <summary>
        /// Reports ButtonResult.None with empty parameters.
        /// </summary>
        public void Invoke() => Invoke(new DialogResult());
        public void Invoke(ButtonResult result) => Invoke(new DialogResult(result));
        public void Invoke(IDialogResult result) => _callback?.Invoke(result);
        public void Invoke(IDialogParameters parameters) =>
            Invoke(new DialogResult(ButtonResult.None, parameters));
        public void Invoke(IDialogParameters parameters, ButtonResult result) =>
            Invoke(new DialogResult(result, parameters));

        internal void Subscribe(Action<IDialogResult> callback) => _callback = callback;
        internal void Unsubscribe() => _callback = null;
    }
}
