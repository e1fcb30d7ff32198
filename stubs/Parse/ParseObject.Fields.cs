// Stands in for the Parse SDK's ParseObject fields: a backend object (class name, object id) whose
// fields are read by key, as the provisioning code reads a cloud function's reply.
using System.Collections;

namespace Parse;

public partial class ParseObject : IDictionary<string, object>
{
    readonly Dictionary<string, object> _fields = new();

    public ParseObject(string className = null) => ClassName = className;

    public string ClassName { get; }

    public string ObjectId { get; set; }

    public object this[string key]
    {
        get => _fields[key];
        // This sets only the local value: unlike the SDK's ParseObject, no change is tracked, and
        // nothing here saves it to the backend.
        set => _fields[key] = value;
    }

    public ICollection<string> Keys => _fields.Keys;

    public ICollection<object> Values => _fields.Values;

    public int Count => _fields.Count;

    public bool IsReadOnly => false;

    public bool ContainsKey(string key) => _fields.ContainsKey(key);

    public bool TryGetValue(string key, out object value) => _fields.TryGetValue(key, out value);

    public void Add(string key, object value) => _fields.Add(key, value);

    public bool Remove(string key) => _fields.Remove(key);

    public void Clear() => _fields.Clear();

    void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => _fields.Add(item.Key, item.Value);

    bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_fields).Contains(item);

    void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int index) => ((ICollection<KeyValuePair<string, object>>)_fields).CopyTo(array, index);

    bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_fields).Remove(item);

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _fields.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => _fields.GetEnumerator();
}
