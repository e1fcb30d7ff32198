using Prism.Commands;

namespace welvorix.avalonia
{
    /// <summary>
    /// Shared composite command so one save reaches all registered dial rule view models.
    /// </summary>
    public interface ISaveAllRulesCommands
    {
        CompositeCommand SaveRulesCommand { get; }
    }
}
