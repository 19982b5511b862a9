using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Ixdaria.Rexcel.Common.Config;
using IxdariaApi;
using Xunit;

namespace Rexcel.Tests
{
    /// <summary>The API stand-in on a free loopback port, and the add-in's settings pointed at it.</summary>
    public class ApiFixture : IDisposable
    {
        public const string ApiKey = "test-key";
        public ApiServer Server { get; }

        public ApiFixture()
        {
            // user settings go to a fresh application-data folder, not the user's
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "rexcel-tests-" + Guid.NewGuid()));
            Server = new ApiServer(FreePort(), ApiKey);
            Server.Start();
            Configuration.Instance.SetIxdariaURL(Server.Url);
            UseApiKey(ApiKey);
        }

        public static void UseApiKey(string key)
        {
            AuthenticationConfiguration.Instance.SetAuthHeader(new AuthHeader { Name = "apikey", Value = key });
        }

        public static int FreePort()
        {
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
