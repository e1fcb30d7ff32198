/*
 * Exposes one Prism composite command that runs every command registered to save profiles.
 */
using Prism.Commands;

namespace WelvoRix.Windows {
    public interface ISaveAllProfilesCommands {
        CompositeCommand SaveProfilesCommand { get; }
    }
}
