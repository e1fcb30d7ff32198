using Prism.Commands;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Shared composite command that profile view models register their save commands with, so one call runs them all.
    /// </summary>
    public class SaveAllProfilesCommands : ISaveAllProfilesCommands
    {
        private CompositeCommand _command = new CompositeCommand();

        public CompositeCommand SaveProfilesCommand => _command;
    }
}
