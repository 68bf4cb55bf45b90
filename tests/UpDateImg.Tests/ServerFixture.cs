/*
 * Starts the SMS gateway stub under python3 and the server under mono, then blocks until the
 * gateway port, the HTTP listener port and the WebSocket port all accept TCP connections. xUnit
 * builds one instance for the "Server" collection through ServerCollection and calls Dispose after
 * that collection's last test, which kills both processes. The static Get helper is how tests call
 * the HTTP API at the configured listener address.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace UpDateImg.Tests
{
    /// <summary>
    /// Starts the task server as its start command does (mono UpDateImg.exe with standard input
    /// kept open) and the SMS gateway stand-in, once for every test of the "Server" collection.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// The first ancestor of the test output directory that contains a "stubs" folder; the
        /// server executable and the gateway script are both found from it.
        /// </summary>
        public static readonly string Root = FindRoot();
        public static readonly string ListenerUrl = ConfigurationManager.AppSettings["listener_url"];
        /// <summary>
        /// The gateway stub is given this path and writes what it receives there, and the tests
        /// read it back.
        /// </summary>
        public static readonly string SmsLog = Path.Combine(Path.GetTempPath(), "sms_gateway_test.log");

        readonly Process _Server;
        readonly Process _Sms;

        public ServerFixture()
        {
            string exe = Path.Combine(Root, "src", "UpDateImg", "bin", "Debug", "net48", "UpDateImg.exe");
            // Cleared before the gateway starts, so the log holds only this run's messages;
            // File.Delete does nothing when the file is absent.
            File.Delete(SmsLog);
            string[] sms = ConfigurationManager.AppSettings["SmsGateway_Host"].Split(':');
            _Sms = Start("python3", Quote(Path.Combine(Root, "stubs", "sms_gateway.py")) + " " + sms[1] + " " + Quote(SmsLog), Root);
            _Server = Start("mono", Quote(exe), Path.GetDirectoryName(exe));
            // Both processes are started before any waiting, so they boot in parallel; each wait
            // allows about 30 seconds.
            WaitPort(int.Parse(sms[1]));
            WaitPort(new Uri(ListenerUrl).Port);
            WaitPort(int.Parse(ConfigurationManager.AppSettings["WebSocketBox_Port"]));
        }

        static Process Start(string file, string args, string dir)
        {
            // Redirecting standard input gives the child a pipe that stays open while the Process
            // object lives.
            var psi = new ProcessStartInfo(file, args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                WorkingDirectory = dir,
            };
            return Process.Start(psi);
        }

        static string Quote(string s) { return "\"" + s + "\""; }

        /// <summary>
        /// Up to 300 tries, with 100 ms of sleep after each refused connection; a successful
        /// connect returns at once, otherwise a TimeoutException names the port.
        /// </summary>
        static void WaitPort(int port)
        {
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    using (var c = new TcpClient()) { c.Connect("127.0.0.1", port); return; }
                }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException("nothing listens on port " + port);
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>GETs the query on the HTTP API and answers the body.</summary>
        public static string Get(string query, string body = null)
        {
            var req = (HttpWebRequest)WebRequest.Create(ListenerUrl + query);
            req.Timeout = 60000;
            // A body switches the request to POST with the body's UTF-8 bytes; without one the
            // request stays a GET.
            if (body != null)
            {
                req.Method = "POST";
                byte[] b = Encoding.UTF8.GetBytes(body);
                req.ContentLength = b.Length;
                using (var s = req.GetRequestStream()) s.Write(b, 0, b.Length);
            }
            using (var resp = req.GetResponse())
            using (var r = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                return r.ReadToEnd();
        }

        public void Dispose()
        {
            foreach (var p in new[] { _Server, _Sms })
            {
                // Only a process that is still running is killed; an InvalidOperationException,
                // raised when the process is already gone, is swallowed so the other process is
                // still handled.
                try { if (!p.HasExited) p.Kill(); } catch (InvalidOperationException) { }
            }
        }
    }

    /// <summary>
    /// Every class marked [Collection("Server")] shares the one ServerFixture instance, and xUnit
    /// runs the tests of a collection one after another.
    /// </summary>
    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }
}
