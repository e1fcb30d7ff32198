/*
 * Exposes one Prism composite command that runs every command registered for profile deletion.
 */
using Prism.Commands;

namespace WelvoRix.Windows {
    public interface IDeleteProfileCommands {
        CompositeCommand DeleteProfileCommand { get; }
    }
}
