/*
 * Contact record that notifies bound views through INotifyPropertyChanged, with [NotMapped]
 * keeping FavoriteOnly, PresenceInfoList, IsSelected, XmppSubscriptionState and FullName out of
 * the stored schema. The constructor is private, so outside code creates people through
 * CreatePerson, which seeds one idle busy-lamp entry and one unknown presence entry. The name
 * setters notify both their own property and FullName, which is rebuilt from the two names on each
 * read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace welvorix.core;

public class PersonModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;
    
    public int Id { get; set; }
    public string? RemoteContactId { get; set; }
    public string? RemoteChecksum { get; set; }
    public string AndroidId { get; set; } = String.Empty;
    /// <summary>
    /// Each new instance gets a fresh random identifier, and assigning the property replaces it.
    /// </summary>
    public Guid ContactIdentifier { get; set; } = Guid.NewGuid();

    /// <summary>
    /// Starts both names as empty strings rather than null, so FullName and the name change checks
    /// begin from "".
    /// </summary>
    private PersonModel()
    {
        FirstName = "";
        LastName = "";
        BusyLamp = false;
        Favorite = false;
    }
    
    // person names
    private string _firstName;
    public string FirstName
    {
        get { return _firstName; }
        // Only a real change stores the value and raises events. FullName is raised too because it
        // has no field of its own, and listeners must read it again. Setting "Ann" twice raises
        // the events once.
        set { if (value != _firstName)
            {
                _firstName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FirstName)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FullName)));
            }
        }
    }

    private string _lastName;
    public string LastName
    {
        get { return _lastName; }
        set { if (value != _lastName)
            {
                _lastName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LastName)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FullName)));
            }
        }
    }
    
    private byte[]? _image;
    public byte[]? Image
    {
        get { return _image; }
        // Compares array references, not contents: a new array with the same bytes still notifies,
        // while changing bytes inside the current array does not.
        set { if (value != _image)
            {
                _image = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Image)));
            }
        } 
    }

    private bool _favorite;
    public bool Favorite
    {
        get { return _favorite; }
        // Unlike the name setters, this raises PropertyChanged on every set, even when the value
        // stays the same.
        set { _favorite = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Favorite)));
        }
    }

    [NotMapped]
    public bool FavoriteOnly { get; set; }
    
    private bool _busylamp;
    public bool BusyLamp
    {
        get { return _busylamp; }
        set { _busylamp = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BusyLamp)));
        }
    }

    /// <summary>
    /// Only replacing the whole collection notifies here. Adding or removing entries raises just
    /// the collection's own events, when it is observable.
    /// </summary>
    ICollection<BLFInfo> _busylampinfo = new ObservableCollection<BLFInfo>();
    public ICollection<BLFInfo> BusyLampInfo
    {
        get { return _busylampinfo; }
        set { _busylampinfo = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BusyLampInfo)));
        }
    }

    private bool _presenceEnabled;
    public bool PresenceEnabled
    {
        get { return _presenceEnabled; }
        set { _presenceEnabled = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PresenceEnabled)));
        }
    }

    private ICollection<PresenceInfo> _presenceinfolist = new ObservableCollection<PresenceInfo>();
    
    [NotMapped]
    public ICollection<PresenceInfo> PresenceInfoList
    {
        get { return _presenceinfolist; }
        set { _presenceinfolist = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PresenceInfoList)));
        }
    }

    private string _xmppJid;
    public string XmppJid
    {
        get { return _xmppJid; }
        set { _xmppJid = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(XmppJid)));
        }
    }

    private bool _isSelected;
    [NotMapped]
    public bool IsSelected
    {
        get { return _isSelected; }
        set { _isSelected = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
        }
    }

    private XmppSubscription _xmppSubscriptionState;
    [NotMapped]
    public XmppSubscription XmppSubscriptionState
    {
        get { return _xmppSubscriptionState; }
        set { _xmppSubscriptionState = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(XmppSubscriptionState)));
        }
    }

    private ObservableCollection<PersonDetail> _contactdetails = new ObservableCollection<PersonDetail>();
    public virtual ObservableCollection<PersonDetail> ContactDetails
    {
        get { return _contactdetails; }
        set { _contactdetails = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ContactDetails)));
        }
    }
    
    private ObservableCollection<PersonGroup> _groups = new ObservableCollection<PersonGroup>();
    public virtual ObservableCollection<PersonGroup> Groups
    {
        get { return _groups; }
        set { _groups = value; 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Groups)));
        }
    }
    /// <summary>
    /// The nested initializers call Add on the collections the field initializers already created,
    /// so each new person holds one BLFInfo in Idle state and one PresenceInfo in Unknown state.
    /// </summary>
    public static PersonModel CreatePerson()
    {
        var p = new PersonModel()
        {
            BusyLampInfo =
            {
                new BLFInfo()
                {
                    State = BLFState.Idle
                }
            },
            PresenceInfoList =
            {
                new PresenceInfo()
                {
                    State = PresenceState.Unknown
                }
            }
        };
        
        p.AndroidId = default(Guid).ToString();
        return p;
    }

    [NotMapped]
    public string FullName
    {
        get
        {
            // Joins the non-empty names with one space: "Ann" and "Lee" give "Ann Lee", "Ann" and
            // "" give "Ann", "" and "Lee" give "Lee", and both empty or null give "".
            var eitherend = "";
            if (FirstName != null && FirstName != "")
            {
                eitherend += FirstName;
                if (LastName != null && LastName != "")
                    eitherend += (" " + LastName);
            }
            else
            {
                if (LastName != null && LastName != "")
                    eitherend = LastName;
            }
            return eitherend;
        }
    }
}
