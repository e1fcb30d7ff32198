/*
 * Ordered list of navigation key/value pairs that allows duplicate keys, built either by Add or by
 * parsing a query string. Lookups scan the list from the front with ordinal string equality, so
 * the first entry with a key wins for the indexer, GetValue and TryGetValue, while GetValues
 * returns every matching entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Navigation
{
    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters() { }

        public NavigationParameters(string queryString)
        {
            // Null, empty or whitespace input gives an empty parameter set.
            if (string.IsNullOrWhiteSpace(queryString))
            {
                return;
            }

            // Strip leading '?' if present
            if (queryString.StartsWith("?"))
            {
                queryString = queryString.Substring(1);
            }

            // Example: "?id=5&name=a%20b&flag" yields id="5", name="a b" and flag="". Empty
            // segments from "&&" are dropped, keys are not unescaped, a value keeps any later '='
            // ("a=b=c" gives key a, value "b=c"), and all parsed values are strings.
            var parts = queryString.Split('&', StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                var eqIdx = part.IndexOf('=');
                if (eqIdx < 0)
                {
                    Add(part, string.Empty);
                }
                else
                {
                    var key = part.Substring(0, eqIdx);
                    var value = part.Substring(eqIdx + 1);
                    Add(key, Uri.UnescapeDataString(value));
                }
            }
        }

        public int Count => _entries.Count;

        public IEnumerable<string> Keys => _entries.Select(e => e.Key);

        /// <summary>
        /// Returns null when the key is absent, because the default KeyValuePair has a null Value.
        /// </summary>
        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public T GetValue<T>(string key)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key == key)
                {
                    // Only the first entry with the key is checked: if its value is not a T,
                    // default is returned even when a later entry holds a T.
                    return entry.Value is T typedValue ? typedValue : default;
                }
            }
            return default;
        }

        /// <summary>
        /// Lazy iterator, so the list is scanned only when the result is enumerated.
        /// </summary>
        public IEnumerable<T> GetValues<T>(string key)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key == key && entry.Value is T typedValue)
                {
                    yield return typedValue;
                }
            }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                // Unlike GetValue, this skips entries whose value is not a T and keeps searching.
                if (entry.Key == key && entry.Value is T typedValue)
                {
                    value = typedValue;
                    return true;
                }
            }
            value = default;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _entries.GetEnumerator();
    }
}
