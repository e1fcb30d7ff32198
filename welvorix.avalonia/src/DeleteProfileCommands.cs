using Prism.Commands;

namespace welvorix.avalonia
{
    /// <summary>
    /// Shared composite command that views register their profile delete commands with.
    /// </summary>
    public class DeleteProfileCommands : IDeleteProfileCommands
    {
        private CompositeCommand _command = new CompositeCommand();

        public CompositeCommand DeleteProfileCommand => _command;
    }
}
