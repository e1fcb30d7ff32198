/*
 * One selectable entry for a recents filter list, pairing a localised label with a
 * RecentsCallOption.
 */
using System.ComponentModel;

namespace welvorix.core;

public class DisplayRecentsOptions : INotifyPropertyChanged
{
    public DisplayRecentsOptions (string name, RecentsCallOption option)
    {
        Localised = name;
        Option = option;
    }
    
    private bool _isSelected;
    public string Localised { get; set; }
    public RecentsCallOption Option { get; set; }
    /// <summary>
    /// Raises PropertyChanged on every assignment, even when the value is unchanged. Localised and
    /// Option raise nothing when they change.
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof (IsSelected)));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
