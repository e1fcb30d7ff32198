using Prism.Commands;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Shared composite command that views register their dial rule delete commands with, so one call runs them all.
    /// </summary>
    public class DeleteRuleCommands : IDeleteRuleCommands
    {
        private CompositeCommand _command = new CompositeCommand();

        public CompositeCommand DeleteRuleCommand => _command;
    }
}
