/*
 * Holds one number entry linked to a message summary through a foreign key and a navigation
 * property.
 */
namespace WelvoRix.Core;

public class TextMessageNumberDetail
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Number { get; set; }
    public string Phonetype { get; set; }
    /// <summary>
    /// With no access modifier, Person is private and reachable only inside this class.
    /// </summary>
    string Person { get; set; }

    public int ProfileId { get; set; }
    public Guid? ContactId { get; set; }

    public string sipAddress { get; set; }

    public TextMessageNumberDetail()
    {
        // ContactId starts as Guid.Empty, not null, so a null check alone misses an unset contact.
        ContactId = Guid.Empty;
        Name = "";
        Number = "";
        Phonetype = "";
        Person = "";
        // ProfileId starts at -1 rather than 0.
        ProfileId = -1;
        sipAddress = "";
    }
    
    // Foreign key property to MessageSummary.
    public int MessageSummaryId { get; set; }

    // Navigation property: each detail belongs to one summary.
    public MessageSummary MsgSummary { get; set; }
}
