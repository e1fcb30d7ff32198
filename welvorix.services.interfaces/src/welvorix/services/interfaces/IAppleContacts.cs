/*
 * Imports the device's Apple contacts into the given core Group.
 */
namespace welvorix.services.interfaces
{
public interface IAppleContacts
{
    void ImportAppleContacts(core.Group group);
}
}
