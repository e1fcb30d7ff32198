/*
 * Six Prism composite commands, one per screen switch or close. Each runs every child command
 * registered to it, so several views can react to one switch.
 */
using Prism.Commands;

namespace WelvoRix.Windows {
    public interface ITabScreenCommands {
        CompositeCommand ShowProvisioningViewCompositeCommand { get; }
        CompositeCommand ShowSplashScreenCompositeCommand { get; }
        CompositeCommand ShowIncomingCallCompositeCommand { get; }
        CompositeCommand ShowCallScreenCompositeCommand { get; }
        CompositeCommand ShowMainScreenCompositeCommand { get; }
        CompositeCommand CloseCallScreenCompositeCommand { get; }
    }
}
