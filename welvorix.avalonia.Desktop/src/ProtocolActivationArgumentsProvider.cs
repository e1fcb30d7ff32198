using System.Collections.ObjectModel;
using welvorix.services.interfaces;

namespace welvorix.avalonia.Services;

/// <summary>
/// Command-line arguments for a protocol link: the program path, then the link at index 1,
/// where CommandLineInitialCredentialsProvider reads it.
/// </summary>
public class ProtocolActivationArgumentsProvider : ICommandLineArgumentsProvider
{
    public ReadOnlyCollection<string> Arguments { get; }

    public ProtocolActivationArgumentsProvider(string uri)
    {
        Arguments = new ReadOnlyCollection<string>(new[] { Environment.GetCommandLineArgs()[0], uri });
    }
}
