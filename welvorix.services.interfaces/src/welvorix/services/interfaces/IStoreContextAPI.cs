/*
 * Contract with a single member that initialises the license.
 */
namespace welvorix.services.interfaces;

public interface IStoreContextAPI {
    void InitializeLicense();
}
