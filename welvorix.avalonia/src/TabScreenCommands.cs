/*
 * Holds six Prism CompositeCommands, one for each screen change: splash, main, provisioning,
 * incoming call, and opening and closing the call screen. Each is created with the instance and
 * exposed through a read-only property that returns the same object every time. Parties that share
 * an instance can register child commands on a composite. Executing that composite then runs every
 * registered child, so a screen switch reaches all of them without direct references. Nothing is
 * registered here.
 */
using Prism.Ioc;
using Prism.Events;
using Prism.Commands;
using Microsoft.Extensions.Logging;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class TabScreenCommands : ITabScreenCommands
    {
        private CompositeCommand _showCallScreenCommand = new CompositeCommand();
        private CompositeCommand _closeCallScreenCommand = new CompositeCommand();
        private CompositeCommand _showIncomingCallCommand = new CompositeCommand();
        private CompositeCommand _showSplashScreenCommand = new CompositeCommand();
        private CompositeCommand _showProvisioningViewCommand = new CompositeCommand();
        private CompositeCommand _showMainScreenCommand = new CompositeCommand();

        public CompositeCommand ShowSplashScreenCompositeCommand
        {
            get { return _showSplashScreenCommand; }
        }
        public CompositeCommand ShowMainScreenCompositeCommand
        {
            get { return _showMainScreenCommand; }
        }
        public CompositeCommand ShowProvisioningViewCompositeCommand
        {
            get { return _showProvisioningViewCommand; }
        }
        public CompositeCommand ShowIncomingCallCompositeCommand
        {
            get { return _showIncomingCallCommand; }
        }
        public CompositeCommand ShowCallScreenCompositeCommand
        {
            get { return _showCallScreenCommand; }
        }
        public CompositeCommand CloseCallScreenCompositeCommand
        {
            get { return _closeCallScreenCommand; }
        }
    }
}
