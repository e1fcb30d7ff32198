/*
 * Exposes one Prism composite command that runs every command registered for rule deletion.
 */
using Prism.Commands;

namespace WelvoRix.Windows {
    public interface IDeleteRuleCommands {
        CompositeCommand DeleteRuleCommand { get; }
    }
}
