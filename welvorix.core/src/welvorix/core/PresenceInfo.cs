/*
 * Presence record for a person, holding state, entity and status text with a numeric key and a
 * link to the PersonModel. Only State raises PropertyChanged; Entity and StatusText change
 * silently.
 */
using System.ComponentModel;

namespace welvorix.core;

public class PresenceInfo : INotifyPropertyChanged
{
    public int Id { get; set; }
    public int PersonModelId { get; set; }
    public PersonModel PresencePersonModel { get; set; }
    
    private PresenceState _state;
    public PresenceState State
    {
        get => _state;
        set
        {
            _state = value;
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof(State)));
        }
    }
    
    public string Entity { get; set; }
    public string StatusText { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;
}
