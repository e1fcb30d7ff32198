/*
 * Receives a contact's image bytes once they are available; the array may be null.
 */
namespace welvorix.services.interfaces;

public interface IContactImageAvailableHandler
{
    void OnContactImageAvailable(byte[]? image);
}
