using System.Collections.Generic;

namespace welvorix.avalonia;

/// <summary>
/// Dictionary of call display infos that CallDisplayConverter flattens through Values.
/// </summary>
public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
