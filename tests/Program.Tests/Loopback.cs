using System.Net;
using System.Net.Sockets;

namespace Program.Tests
{
    internal static class Loopback
    {
        // "http://127.0.0.1:<port>/" on a port the system had free a moment ago.
        public static string FreeBaseUrl()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string strBase = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            return strBase;
        }
    }
}
