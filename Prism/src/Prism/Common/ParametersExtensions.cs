/*
 * Adds a typed TryGetValue to string-keyed dictionaries: it succeeds only when the key exists and
 * its value is a TValue, so a stored null counts as a miss.
 */
using System.Collections.Generic;

namespace Prism.Common
{
    public static class ParametersExtensions
    {
        public static bool TryGetValue<TValue>(this IDictionary<string, object> dictionary, string key, out TValue value)
        {
            if (dictionary.TryGetValue(key, out var valueObj) && valueObj is TValue typedVal)
            {
                value = typedVal;
                return true;
            }
            value = default;
            return false;
        }
    }
}
