/*
 * Holds a contact's name, id and label as public fields, each defaulting to empty.
 */
namespace welvorix.core;

public class ContactData
{
    public string name = string.Empty;
    public string contactId = string.Empty;
    public string contactLabel = string.Empty;
}
