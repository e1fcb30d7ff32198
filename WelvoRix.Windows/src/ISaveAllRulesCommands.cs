/*
 * Exposes one Prism composite command that runs every command registered to save rules.
 */
using Prism.Commands;

namespace WelvoRix.Windows {
    public interface ISaveAllRulesCommands {
        CompositeCommand SaveRulesCommand { get; }
    }
}
