// Added for the WPF program's core (WelvoRix.Core): one phone number, address or other entry of
// a contact, stored in the PersonDetail table (see the DataContext snapshot).
using System.ComponentModel;

namespace WelvoRix.Core;

public class PersonDetail : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public int Id { get; set; }

    private ContactDetail _detailName;
    public ContactDetail DetailName
    {
        get => _detailName;
        set { _detailName = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DetailName))); }
    }

    private string _detail;
    public string Detail
    {
        get => _detail;
        set { _detail = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Detail))); }
    }

    public PersonDetailType DetailType { get; set; }

    private bool _primaryDetail;
    public bool PrimaryDetail
    {
        get => _primaryDetail;
        set { _primaryDetail = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PrimaryDetail))); }
    }

    public int PersonModelId { get; set; }
    public PersonModel DetailPersonModel { get; set; }

    private PersonDetail()
    {
    }

    public PersonDetail(ContactDetail name, string detail, PersonDetailType type)
    {
        DetailName = name;
        Detail = detail;
        DetailType = type;
    }
}
