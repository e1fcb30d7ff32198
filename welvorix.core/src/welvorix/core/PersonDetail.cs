/*
 * Stores one contact detail of a person: a value string with its ContactDetail label, its type and
 * a primary flag, linked to its owning PersonModel by id and by navigation property. DetailName,
 * Detail and PrimaryDetail raise PropertyChanged on every set, even when the value is unchanged.
 * DetailType and the link properties raise nothing.
 */
using System.ComponentModel;

namespace welvorix.core;

public class PersonDetail : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    public int Id { get; set; }

    private ContactDetail _detailName;
    public ContactDetail DetailName
    {
        get { return _detailName;}
        set { _detailName = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DetailName)));
        }
    }

    private string _detail = string.Empty;
    public string Detail
    {
        get { return _detail; } 
        set { _detail = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Detail)));
        }
    }
    
    public PersonDetailType DetailType { get; set; }

    private bool _primarydetail;
    public bool PrimaryDetail
    {
        get { return _primarydetail;  } 
        set { _primarydetail = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PrimaryDetail)));
        }
    }

    public int PersonModelId { get; set; }
    public PersonModel DetailPersonModel { get; set; }
    
    public PersonDetail(string detail)
    {
        Detail = detail;
    }
    
    /// <summary>
    /// Chains to the one-argument constructor, so Detail is set before the name and type.
    /// </summary>
    public PersonDetail(ContactDetail name, string detail, PersonDetailType type) : this(detail)
    {
        DetailName = name;
        DetailType = type;
    }
}
