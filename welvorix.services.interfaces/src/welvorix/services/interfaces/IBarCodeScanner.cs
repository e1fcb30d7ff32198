/*
 * Runs a barcode scan asynchronously and returns the result as an untyped object.
 */
using System.Threading.Tasks;

namespace welvorix.services.interfaces
{
    public interface IBarCodeScanner
    {
        Task<object> ScanAsync();
    }
}
