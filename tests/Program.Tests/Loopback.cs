using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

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

        // The server stand-in (stubs/Server) from its own output folder (strFolder) on a free
        // loopback port, once it answers.
        public static Process StartServer(out string strBase, out string strFolder)
        {
            DirectoryInfo bin = new DirectoryInfo(AppContext.BaseDirectory);
            DirectoryInfo root = bin;
            while (!File.Exists(Path.Combine(root.FullName, "Trove.sln"))) root = root.Parent;
            // Uses the stub built in the same configuration as the tests.
            strFolder = Path.Combine(root.FullName, "stubs", "Server", "bin", bin.Parent.Name, "net10.0");
            string strUrl = (strBase = FreeBaseUrl()) + "static/blank.png";
            // The URL is passed to "--urls" without its trailing slash.
            Process process = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { Path.Combine(strFolder, "Server.dll"), "--urls", strBase.TrimEnd('/') }, WorkingDirectory = strFolder, RedirectStandardOutput = true, RedirectStandardError = true });
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            using (HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
            {
                // Polls for up to 20 seconds; each attempt is capped at 2 seconds, and a failed
                // connection counts as not ready yet.
                Assert.True(SpinWait.SpinUntil(() => { try { return http.GetAsync(strUrl).Result.IsSuccessStatusCode; } catch (Exception) { return false; } }, 20000));
            }
            return process;
        }
    }
}
