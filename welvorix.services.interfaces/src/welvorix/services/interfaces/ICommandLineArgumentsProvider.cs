/*
 * Supplies the application's command-line arguments as a read-only collection.
 */
using System.Collections.ObjectModel;

namespace welvorix.services.interfaces;

public interface ICommandLineArgumentsProvider
{
    ReadOnlyCollection<string> Arguments { get; }
}
