using Prism.Commands;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Shared composite command that views register their profile delete commands with, so one call runs them all.
    /// </summary>
    public class DeleteProfileCommands : IDeleteProfileCommands
    {
        private CompositeCommand _command = new CompositeCommand();

        public CompositeCommand DeleteProfileCommand => _command;
    }
}
