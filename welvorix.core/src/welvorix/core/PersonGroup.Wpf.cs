// Added for the WPF program's core (WelvoRix.Core): a contact's membership of a group, stored in
// the PersonGroup table (see the DataContext snapshot).
namespace WelvoRix.Core;

public class PersonGroup
{
    public int Id { get; set; }
    public Guid GroupIdentifier { get; set; }

    public int GroupPersonModelId { get; set; }
    public PersonModel GroupPersonModel { get; set; }

    public PersonGroup()
    {
    }

    public PersonGroup(Guid g)
    {
        GroupIdentifier = g;
    }

    /// <summary>
    /// The identifier of the synthetic "All" group.
    /// </summary>
    public static readonly Guid NoGroupGuid = new Guid("5C10F693-BEF5-E023-A785-81EE7300C695");
}
