// Test helpers: the stand-in servers on a loopback port, a temp data folder, and the app started
// on the device as MainActivity starts it.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using VelleVan.Device;
using VelleVan.Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelleVan.Tests
{
    public static class TestApp
    {
        public const string Student = "s12345";
        public const string Password = "apple123";

        static readonly int port;
        static readonly string data;
        static WebApplication servers;
        static Phone phone;

        static TestApp()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            data = Path.Combine(Path.GetTempPath(), "vellevan-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            // Read once by the app (CMS.site, CMS.endpoint) and on each access (the data folder).
            Environment.SetEnvironmentVariable("VELLEVAN_SITE", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("VELLEVAN_ENDPOINT", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("VELLEVAN_DATA", data);
        }

        public static string DataFolder => data;

        /// <summary>
        /// Fresh servers (their state starts from the data file) and an empty data folder, then
        /// the app as the phone starts it.
        /// </summary>
        public static Phone Start(bool tablet = false)
        {
            phone?.Dispose();
            servers?.StopAsync().GetAwaiter().GetResult();
            servers = ServerHost.StartAsync("http://127.0.0.1:" + port).GetAwaiter().GetResult();
            ClearData();
            phone = new Phone();
            phone.Start(tablet);
            return phone;
        }

        /// <summary>Stops the servers, as when the phone loses the network; the next Start brings up fresh ones.</summary>
        public static void ServersDown()
        {
            servers.StopAsync().GetAwaiter().GetResult();
            servers = null;
        }

        /// <summary>Starts the app again on the same data, as after quitting it.</summary>
        public static Phone Restart()
        {
            phone.Dispose();
            phone = new Phone();
            phone.Start();
            return phone;
        }

        /// <summary>Starts the app and signs in a student with "remember" on.</summary>
        public static Phone SignedIn(string user = Student, string password = Password, bool tablet = false)
        {
            var p = Start(tablet);
            p.Run("type " + Number(p.Screen(), "Entry (Student ID)") + " " + user);
            p.Run("type " + Number(p.Screen(), "Entry (Password)") + " " + password);
            p.Tap("CheckBox");
            p.Tap("Button \"Login\"");
            p.Run("wait");
            // The first refresh also checks for a newer version; the stand-in has one.
            if (p.Screen().Contains("New Version Available"))
            {
                p.Tap("Button \"Later\"");
            }
            return p;
        }

        /// <summary>
        /// The number of the nth numbered line (from 0) that contains text.
        /// </summary>
        public static int Number(string screen, string text, int nth = 0)
        {
            var line = screen.Split('\n').Where(l => l.Contains(text) && Regex.IsMatch(l, @"\[\d+\]")).ElementAtOrDefault(nth);
            Assert.True(line != null, "no numbered \"" + text + "\" on the screen:\n" + screen);
            // On a line that shows several elements, the number just before the text.
            int at = line.IndexOf(text, StringComparison.Ordinal);
            var numbers = Regex.Matches(line.Substring(0, at), @"\[(\d+)\]");
            var match = numbers.Count > 0 ? numbers[numbers.Count - 1] : Regex.Match(line, @"\[(\d+)\]");
            return int.Parse(match.Groups[1].Value);
        }

        /// <summary>Taps the first numbered element whose line contains text.</summary>
        public static string Tap(this Phone p, string text, int nth = 0)
        {
            return p.Run("tap " + Number(p.Screen(), text, nth));
        }

        /// <summary>
        /// Empties the data folder and the app's key store, so the app starts as newly installed.
        /// </summary>
        static void ClearData()
        {
            var store = DataWrite.Instance.GetAwaiter().GetResult();
            foreach (var item in store.GetItemsAsync().GetAwaiter().GetResult())
            {
                store.DeleteItemAsync(item).GetAwaiter().GetResult();
            }
            foreach (var file in Directory.GetFiles(data).Where(f => !f.EndsWith(".db3")))
            {
                File.Delete(file);
            }
        }
    }
}
