using System;
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using welvorix.services.interfaces;


namespace welvorix.avalonia.Services;

/// <summary>
/// A provider for command-line arguments
/// </summary>
public class EnvironmentCommandLineArgumentsProvider : ICommandLineArgumentsProvider
{
    /// <summary>
    /// Gets the commmand-line arguments
    /// </summary>
    public ReadOnlyCollection<string> Arguments => _arguments;

    /// <summary>
    /// Initializes a new instance of the <see cref="EnvironmentCommandLineArgumentsProvider"/> class
    /// </summary>
    public EnvironmentCommandLineArgumentsProvider()
    {
    }

    /// <summary>
    /// The first element is the program path, which is why callers look for a link at index 1.
    /// </summary>
    private readonly ReadOnlyCollection<string> _arguments = new ReadOnlyCollection<string>(Environment.GetCommandLineArgs());
}
