using System.Linq;
using System.Net.NetworkInformation;

namespace evranex.com.utils
{
    /// <summary>
    /// The machine's network state, kept current by the network availability change events.
    /// </summary>
    public static class Network
    {
        static Network()
        {
            IsAvailable = NetworkInterface.GetIsNetworkAvailable();
            NetworkChange.NetworkAvailabilityChanged += (sender, e) => IsAvailable = e.IsAvailable;
        }

        public static bool IsAvailable { get; set; }

        /// <summary>
        /// The physical address of the first working network adapter other than loopback.
        /// </summary>
        public static string MACAddress
        {
            get
            {
                NetworkInterface objInterface = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                return objInterface == null ? string.Empty : objInterface.GetPhysicalAddress().ToString();
            }
        }
    }
}
