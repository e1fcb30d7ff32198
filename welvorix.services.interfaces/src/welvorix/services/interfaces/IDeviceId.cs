/*
 * Exposes a unique device identifier as a read-only string property.
 */
namespace welvorix.services.interfaces
{
    public interface IDeviceId
    {
        string GetUniqueDeviceId { get; }
    }
}
