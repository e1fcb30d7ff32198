using Prism.Commands;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Shared composite command that dial rule view models register their save commands with, so one call runs them all.
    /// </summary>
    public class SaveAllRulesCommands : ISaveAllRulesCommands
    {
        private CompositeCommand _command = new CompositeCommand();

        public CompositeCommand SaveRulesCommand => _command;
    }
}
