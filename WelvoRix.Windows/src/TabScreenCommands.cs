/*
 * Holds six shared composite commands for changing screens: showing the splash, main,
 * provisioning, incoming call and call screens, and closing the call screen. Each is created with
 * the instance and every getter returns that same object, so a command registered through a
 * property runs whenever that property's composite executes.
 */
using Prism.Commands;

namespace WelvoRix.Windows
{
    public class TabScreenCommands : ITabScreenCommands
    {
        private CompositeCommand _showCallScreenCommand = new CompositeCommand();
        private CompositeCommand _closeCallScreenCommand = new CompositeCommand();
        private CompositeCommand _showIncomingCallCommand = new CompositeCommand();
        private CompositeCommand _showSplashScreenCommand = new CompositeCommand();
        private CompositeCommand _showProvisioningViewCommand = new CompositeCommand();
        private CompositeCommand _showMainScreenCommand = new CompositeCommand();

        public CompositeCommand ShowSplashScreenCompositeCommand => _showSplashScreenCommand;
        public CompositeCommand ShowMainScreenCompositeCommand => _showMainScreenCommand;
        public CompositeCommand ShowProvisioningViewCompositeCommand => _showProvisioningViewCommand;
        public CompositeCommand ShowIncomingCallCompositeCommand => _showIncomingCallCommand;
        public CompositeCommand ShowCallScreenCompositeCommand => _showCallScreenCommand;
        public CompositeCommand CloseCallScreenCompositeCommand => _closeCallScreenCommand;
    }
}
