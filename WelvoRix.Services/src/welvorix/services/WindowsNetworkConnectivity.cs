// Added for the WPF program's services (WelvoRix.Services): the network state RegistrationControl
// asks for, written from the desktop program's WindowsNetworkConnectivity (welvorix.services.windows).
using System;
using System.Net.NetworkInformation;
using Prism.Ioc;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using static WelvoRix.Core.Events;

namespace WelvoRix.Services
{
    /// <summary>
    /// Reports the connect or disconnect state once at construction and again on every address
    /// change, through the background service.
    /// </summary>
    public class WindowsNetworkConnectivity : INetworkConnectivity
    {
        IBackgroundService _backgroundService;

        public WindowsNetworkConnectivity()
        {
            // Resolved from the container, which must already hold IBackgroundService.
            _backgroundService = ContainerLocator.Container.Resolve<IBackgroundService>();
            NetworkChange.NetworkAddressChanged += AddressChangedCallback;
            AddressChangedCallback(this, EventArgs.Empty);
        }

        public void SetState(INetworkConnectivity.State state)
        {
        }

        /// <summary>
        /// The state is checked again rather than read from the event, which carries no details.
        /// </summary>
        private void AddressChangedCallback(object sender, EventArgs e)
        {
            try
            {
                if (IsNetworkAvailable())
                {
                    _backgroundService.SendConnectionEvent(new NetworkConnected());
                }
                else
                {
                    _backgroundService.SendConnectionEvent(new NetworkDisconnected());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// True when at least one interface that is up, not loopback, tunnel or virtual, is found;
        /// false on any exception.
        /// </summary>
        public bool IsNetworkAvailable()
        {
            try
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    return false;
                }

                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus == OperationalStatus.Up &&
                        ni.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                        ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel &&
                        !ni.Description.Contains("virtual", StringComparison.OrdinalIgnoreCase) &&
                        !ni.Name.Contains("virtual", StringComparison.OrdinalIgnoreCase) &&
                        !ni.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
            return false;
        }
    }
}
