/*
 * Models a named group whose Name and IsSelected setters raise PropertyChanged so that bound views
 * refresh. GroupChangedParams carries the groups added and removed in one change.
 */
namespace welvorix.core;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

/// <summary>
/// Primary-constructor parameters initialise both properties, which stay settable and hold untyped
/// objects.
/// </summary>
public class GroupChangedParams(IEnumerable<object> added, IEnumerable<object> removed)
{
    public IEnumerable<object> AddedGroups { get; set; } = added;
    public IEnumerable<object> RemovedGroups { get; set; } = removed;
}

public class Group : INotifyPropertyChanged
{
    // rows are queried by guid, as the ids can change on a sync.
    private string _name = string.Empty;
    /// <summary>
    /// Each new Group gets a fresh random Guid, which the setter may later replace.
    /// </summary>
    public Guid GroupIdentifier { get; set; } = Guid.NewGuid();


    private bool _isSelected;

    public Group()
    {
    }

    public int Id { get; set; }

    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            // Raised on every set, even when the new value equals the old one.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
        }
    }

    /// <summary>
    /// NotMapped keeps the selection flag out of the data mapping, so it is not stored and starts
    /// false on every new instance.
    /// </summary>
    [NotMapped]
    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            _isSelected = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
