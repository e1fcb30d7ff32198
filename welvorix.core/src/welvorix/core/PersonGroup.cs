using System;
using System.ComponentModel;

namespace welvorix.core;

public class PersonGroup : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;
    
    public int Id { get; set; }
    public Guid GroupIdentifier { get; set; }
    
    // Person associated with this group
    public int GroupPersonModelId { get; set; }
    public PersonModel GroupPersonModel { get; set; }
    
    /// <summary>
    /// Parameterless constructor kept for the persistence layer. GroupIdentifier stays Guid.Empty
    /// until it is set.
    /// </summary>
    public PersonGroup()
    {
    }

    public PersonGroup(Guid g) : this()
    {
        GroupIdentifier = g;
    }
    
    // specifically named, well known guids for defined groups

    // guid representing default (no) group
    public static readonly Guid NoGroupGuid = new Guid("5C10F693-BEF5-E023-A785-81EE7300C695");
    
    // guid representing pseudo group Buddies
    public static readonly Guid BuddiesGuid = new Guid("5C10F693-BEF5-E023-A785-81EE7300C696");
    
    // guid representing pseudo group Phonebook (the local phonebook)
    public static readonly Guid PhonebookGuid = new Guid("5C10F693-BEF5-E023-A785-81EE7300C697");
}
