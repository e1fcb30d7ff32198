using Prism.Commands;

namespace welvorix.avalonia
{
    /// <summary>
    /// Shared composite command that views register their dial rule delete commands with.
    /// </summary>
    public class DeleteRuleCommands : IDeleteRuleCommands
    {
        private CompositeCommand _command = new CompositeCommand();

        public CompositeCommand DeleteRuleCommand => _command;
    }
}
