using Prism.Commands;

namespace welvorix.avalonia
{
    /// <summary>
    /// Shared composite command so one save reaches all registered profile view models.
    /// </summary>
    public interface ISaveAllProfilesCommands
    {
        CompositeCommand SaveProfilesCommand { get; }
    }
}
