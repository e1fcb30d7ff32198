/*
 * Exposes a device identifier string through a read-only property.
 */
namespace WelvoRix.Services.Interfaces
{
    public interface IDeviceId
    {
        string GetUniqueDeviceId { get; }
    }
}
