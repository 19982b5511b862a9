using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ExcelDna.Integration;
using Ixdaria.Rexcel.Common.Config;
using IxdariaApi;
using Xunit;

namespace Rexcel.Tests
{
    /// <summary>The API stand-in on a free loopback port, the add-in's settings pointed at it, and the add-in loaded in Excel's stand-in.</summary>
    public class ApiFixture : IDisposable
    {
        public const string ApiKey = "test-key";
        public const string Jwt = "test-jwt";
        public ApiServer Server { get; }

        /// <summary>The add-in's folder of settings, proxies and logs (under a fresh XDG_CONFIG_HOME).</summary>
        public static string SettingsFolder { get; private set; }

        public ApiFixture()
        {
            // user settings go to a fresh application-data folder, not the user's
            var home = Path.Combine(Path.GetTempPath(), "rexcel-tests-" + Guid.NewGuid());
            // This must be set before the add-in's configuration is first read, or settings and
            // logs go to the user's real folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            SettingsFolder = Path.Combine(home, "Ixdaria", "Rexcel");
            // The port is chosen first because settings.json and the server must use the same one.
            var port = FreePort();
            // user settings: sign-in at the API stand-in, the universe synchronization job every second
            Directory.CreateDirectory(Path.Combine(SettingsFolder, "logs"));
            // SynchronizationInterval 1 lets a universe change show up within the tests' 10 s
            // wait.
            File.WriteAllText(Path.Combine(SettingsFolder, "settings.json"), "{\"AuthDomain\": \"127.0.0.1:" + port + "\", \"SynchronizationInterval\": 1}");
            // a log file of 8 days ago, which AutoOpen removes
            File.WriteAllText(OldLogFile, "old");
            File.SetLastWriteTime(OldLogFile, DateTime.Now.AddDays(-8));

            Server = new ApiServer(port, ApiKey, Jwt);
            Server.Start();
            Configuration.Instance.SetIxdariaURL(Server.Url);
            Configuration.Instance.SetApiKey(ApiKey);

            // Excel starts and loads the add-in from its .dna, which runs AutoOpen
            ExcelStandIn.Start();
            ExcelStandIn.LoadAddIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ixdaria.Rexcel.Addin.dna"));
        }

        /// <summary>
        /// Named rexcel.log.yyyy-MM-dd.log with the date eight days back, matching the file's
        /// last-write time.
        /// </summary>
        public static string OldLogFile => Path.Combine(SettingsFolder, "logs", "rexcel.log." + DateTime.Now.AddDays(-8).ToString("yyyy-MM-dd") + ".log");

        public static void UseApiKey(string key)
        {
            AuthenticationConfiguration.Instance.SetAuthHeader(new AuthHeader { Name = "apikey", Value = key });
        }

        /// <summary>Enters a formula in a cell of the active sheet; when a cell shows #GETTING_DATA, waits for the requests and returns the recalculated grid.</summary>
        public static object[,] Formula(string cell, string formula)
        {
            var grid = ExcelStandIn.Enter(cell, formula);
            // Any cell is checked, since an array formula spills its results over several cells.
            if (grid.Cast<object>().Any(value => "#GETTING_DATA".Equals(value)))
            {
                Assert.True(ExcelStandIn.WaitForAsync(20000));
                grid = ExcelStandIn.GetGrid(cell);
            }
            return grid;
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port; the listener is stopped so the server can
            // bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose() => Server.Stop();
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
