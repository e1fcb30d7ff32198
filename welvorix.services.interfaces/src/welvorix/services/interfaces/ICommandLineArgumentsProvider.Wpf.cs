/*
 * Exposes the command-line arguments as a read-only collection.
 */
using System.Collections.ObjectModel;

namespace WelvoRix.Services.Interfaces
{
    public interface ICommandLineArgumentsProvider
    {
        ReadOnlyCollection<string> Arguments { get; }
    }
}
