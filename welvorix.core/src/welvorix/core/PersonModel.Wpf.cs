// Added for the WPF program's core (WelvoRix.Core): a contact, stored in the PersonModels table
// with its details and group memberships (see the DataContext snapshot).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace WelvoRix.Core;

/// <summary>
/// A contact for data binding: every setter with a backing field stores the value and then raises
/// PropertyChanged through OnPropertyChanged.
/// </summary>
public class PersonModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public int Id { get; set; }
    /// <summary>
    /// Each new instance, including one from CreatePerson, starts with a fresh Guid unless the
    /// property is assigned afterwards.
    /// </summary>
    public Guid ContactIdentifier { get; set; } = Guid.NewGuid();

    private string _firstName;
    public string FirstName
    {
        get => _firstName;
        // FullName is computed and has no setter, so this setter also raises FullName's change to
        // keep bound views current.
        set { _firstName = value; OnPropertyChanged(nameof(FirstName)); OnPropertyChanged(nameof(FullName)); }
    }

    private string _lastName;
    public string LastName
    {
        get => _lastName;
        set { _lastName = value; OnPropertyChanged(nameof(LastName)); OnPropertyChanged(nameof(FullName)); }
    }

    private byte[] _image;
    public byte[] Image
    {
        get => _image;
        set { _image = value; OnPropertyChanged(nameof(Image)); }
    }

    private bool _favorite;
    public bool Favorite
    {
        get => _favorite;
        set { _favorite = value; OnPropertyChanged(nameof(Favorite)); }
    }

    private bool _busyLamp;
    /// <summary>
    /// NotMapped keeps this live busy-lamp state out of the stored columns.
    /// </summary>
    [NotMapped]
    public bool BusyLamp
    {
        get => _busyLamp;
        set { _busyLamp = value; OnPropertyChanged(nameof(BusyLamp)); }
    }

    [NotMapped]
    public ICollection<BLFInfo> BusyLampInfo { get; set; } = new List<BLFInfo>();

    /// <summary>
    /// Both collections start empty rather than null, so callers can add without a null check.
    /// </summary>
    public virtual ObservableCollection<PersonDetail> ContactDetails { get; set; } = new ObservableCollection<PersonDetail>();
    public virtual ObservableCollection<PersonGroup> Groups { get; set; } = new ObservableCollection<PersonGroup>();

    /// <summary>
    /// Trim drops the gap left by a missing name: a null FirstName with LastName "Smith" gives "
    /// Smith", then "Smith"; both null give "".
    /// </summary>
    public string FullName => $"{FirstName} {LastName}".Trim();

    public static PersonModel CreatePerson() => new PersonModel();

    protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
