/*
 * Tracks whether the machine has a usable network connection and pushes connect or disconnect
 * events to the background service. The constructor subscribes to address changes and then sends
 * an initial event. The callback repeats the same check on every address change. A connect event
 * carries the IPv4 address chosen by GetIPAddress. That method also requires a gateway, which
 * IsNetworkAvailable does not, so a connect event can carry an empty address.
 */
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Windows.Networking.Connectivity;

namespace welvorix.services.windows
{
    public class WindowsNetworkConnectivity : INetworkConnectivity
    {
        IBackgroundService _backgroundService;
        public WindowsNetworkConnectivity()
        {
            _backgroundService = Prism.Ioc.ContainerLocator.Container.Resolve<IBackgroundService>(); ;
            // Subscribing before the initial check means a change that happens during the check
            // still raises a later event.
            NetworkChange.NetworkAddressChanged += AddressChangedCallback;
            try
            {
                if (IsNetworkAvailable())
                {
                    NetworkConnected t = new NetworkConnected(GetIPAddress());
                    _backgroundService.SendConnectionEvent(t);
                } else
                {
                    NetworkDisconnected t = new NetworkDisconnected();
                    _backgroundService.SendConnectionEvent(t);
                }
            } catch (Exception e)
			{
				// If the initial check throws, no event is sent until the next address change.
				Console.WriteLine($"WindowsNetworkConnectivity initial check: {e}");
			}
        }

        public void SetState(INetworkConnectivity.State state)
        {

        }

        /// <summary>
        /// Lists every adapter's status to the console and then sends a fresh connect or disconnect
        /// event. Any exception is logged with its stack trace, and no event is sent for that
        /// change.
        /// </summary>
        private void AddressChangedCallback(Object sender, EventArgs e) {
            // Loop through all NICs and display their current operational status.
            try {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    Console.WriteLine("   {0} is {1}", ni.Name, ni.OperationalStatus);
                }

                if (IsNetworkAvailable())
                {
                    NetworkConnected t = new NetworkConnected(GetIPAddress());
                    _backgroundService.SendConnectionEvent(t);
                }
                else
                {
                    NetworkDisconnected t = new NetworkDisconnected();
                    _backgroundService.SendConnectionEvent(t);
                }
            } catch (Exception ex) 
			{
                Console.WriteLine(ex.StackTrace);
			}
		}
        /// <summary>
        /// Returns the first IPv4 address of the first adapter that is up, is not loopback or
        /// tunnel, and has a gateway. It returns an empty string when no adapter qualifies or the
        /// chosen adapter has only IPv6 addresses.
        /// </summary>
        public string GetIPAddress()
        {
            string ipAddress = string.Empty;
            NetworkInterface[] allInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            NetworkInterface defaultNetworkInterface = null;

            // Enumerate all interfaces to see their current status
            foreach (NetworkInterface ni in allInterfaces)
            {
                Console.WriteLine("   {0} is {1}", ni.Name, ni.OperationalStatus);

                // Check if interface is operational and not a loopback or tunnel adapter
                if (ni.OperationalStatus == OperationalStatus.Up &&
                    ni.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel &&
                    ni.GetIPProperties().GatewayAddresses.Count > 0)
                {
                    defaultNetworkInterface = ni;
                    break; // Use the first suitable interface found
                }
            }

            // Get the IP address from the default interface
            if (defaultNetworkInterface != null)
            {
                IPInterfaceProperties properties = defaultNetworkInterface.GetIPProperties();

                // Get IPv4 address
                UnicastIPAddressInformation ipv4Address = null;
                foreach (UnicastIPAddressInformation ip in properties.UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipv4Address = ip;
                        break; // Use the first IPv4 address found
                    }
                }

                if (ipv4Address != null)
                {
                    ipAddress = ipv4Address.Address.ToString();
                    Console.WriteLine($"Default interface: {defaultNetworkInterface.Name}, IP: {ipAddress}");
                }
            }
            return ipAddress;
        }

        /// <summary>
        /// Returns the first DNS server of the first adapter that is up, in enumeration order, and
        /// throws when no such adapter lists one.
        /// </summary>
        private IPAddress GetDnsAdress()
        {
            NetworkInterface[] allInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface ni in allInterfaces)
            {
                if (ni.OperationalStatus == OperationalStatus.Up)
                {
                    IPInterfaceProperties properties = ni.GetIPProperties();
                    foreach (IPAddress ipAddress in properties.DnsAddresses)
                    {
                        return ipAddress;
                    }
                }
            }
            throw new InvalidOperationException("Unable to find DNS Address");
        }
        public bool IsNetworkAvailable()
        {

            // A minimum of 0 leaves only the status, type and name filters in effect for any
            // adapter reporting a non-negative speed.
            return IsNetworkAvailable(0);
        }

        public bool IsNetworkAvailable(long minimumSpeed)
        {
            try
            {
                // Quick exit when the OS reports no usable interface at all, which skips the
                // per-adapter scan.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    return false;
                }

                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Speed is in bits per second: with minimumSpeed 100000000, a 54000000 link is
                    // rejected. Adapters with "virtual" in their name or description, in any case,
                    // are skipped.
                    if (ni.OperationalStatus == OperationalStatus.Up &&
                        ni.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                        ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel &&
                        ni.Speed >= minimumSpeed && 
                        !ni.Description.Contains("virtual", StringComparison.OrdinalIgnoreCase) && 
                        !ni.Name.Contains("virtual", StringComparison.OrdinalIgnoreCase) &&
                        !ni.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            } catch (Exception e) 
			{
				// Exceptions are logged and the method falls through to false.
				Console.WriteLine(e.StackTrace);
			}
            return false;
        }
	}
}
