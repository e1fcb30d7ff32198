/*
 * Fetches the contacts stored on the mobile device.
 */
namespace welvorix.services.interfaces
{
public interface IMobileContacts
{
    void FetchMobileContacts();
}
}
