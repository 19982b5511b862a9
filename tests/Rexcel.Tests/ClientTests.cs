/*
 * Calls the API client classes directly against the fixture's ApiServer and a RecordingServer,
 * checking results, error mapping and request headers. Recalculated covers calls that throw
 * GettingDataException while a request is still running. It waits for ExcelStandIn's async work,
 * then repeats the call once to take the finished result. The constructor resets the key and URL
 * because tests here replace or clear the auth header and point Configuration at ports nothing
 * serves.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Ixdaria.Rexcel.Cerberus;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Copernic;
using Ixdaria.Rexcel.Forecast;
using Ixdaria.Rexcel.Forecast.dto;
using Ixdaria.Rexcel.Http;
using Ixdaria.Rexcel.R1C1;
using IxdariaApi;
using Xunit;

namespace Rexcel.Tests
{
    /// <summary>The API clients of parts 001-006 against the API stand-in, as the add-in calls them.</summary>
    [Collection("api")]
    public class ClientTests
    {
        private readonly ApiFixture _api;

        public ClientTests(ApiFixture api)
        {
            _api = api;
            ApiFixture.UseApiKey(ApiFixture.ApiKey);
            Configuration.Instance.SetIxdariaURL(api.Server.Url);
        }

        /// <summary>A call through Excel's async helper: #GETTING_DATA first, the result once Excel recalculates.</summary>
        public static async Task<T> Recalculated<T>(Func<Task<T>> call)
        {
            try
            {
                // The first call starts the request. Any exception other than GettingDataException
                // propagates, which the malformed-id check relies on.
                return await call();
            }
            catch (GettingDataException)
            {
                Assert.True(ExcelStandIn.WaitForAsync(20000));
                return await call();
            }
        }

        [Fact]
        public async Task CerberusGivesAssetDataAndRejectsMalformedIds()
        {
            var client = new CerberusClient(Configuration.Instance);
            // Keys 0 to 2 tag the requests, while the response is indexed by normalised resource,
            // so "cash/chf" is read back as "cash/CHF".
            var assets = new[] { new AssetResource("CH0012032048", "0"), new AssetResource("cash/chf", "1"), new AssetResource("isin/XS0000000009", "2") };

            var response = await Recalculated(() => client.GetRawAssets(assets));

            Assert.Equal("Roche Holding AG", response.Assets["isin/CH0012032048"].Data["name"].ToString());
            Assert.Equal(200, response.Assets["cash/CHF"].Status);
            // An unknown asset gets its own non-200 status instead of failing the whole batch.
            Assert.NotEqual(200, response.Assets["isin/XS0000000009"].Status);

            // Built with a null key; the server rejects the whole request, which surfaces as
            // ServerException with the server's message.
            var malformed = new[] { new AssetResource("isin/ROG", null) };
            var error = await Assert.ThrowsAsync<ServerException>(() => Recalculated(() => client.GetRawAssets(malformed)));
            Assert.Equal("Identifier is wrongly formatted or not yet supported", error.Message);
        }

        [Fact]
        public async Task CopernicReadsAndAddsToUniverses()
        {
            var client = new CopernicClient(Configuration.Instance);

            Assert.Contains("isin/CH0012032048", await client.GetMainUniverseAssets());
            Assert.DoesNotContain("isin/DE0007164600", await client.GetMainUniverseAssets());
            // This adds the asset to the fixture server's universe for the rest of the run.
            Assert.True(await client.AddToExcelUniverse(new[] { "isin/DE0007164600" }.ToList()));
            Assert.Contains("isin/DE0007164600", await client.GetMainUniverseAssets());
            Assert.Equal("jane.doe@ixdaria.example", (await client.GetUserInfo()).Username);

            // The second argument replaces the route prefix. On an unserved route,
            // AddToExcelUniverse answers false, while GetMainUniverseAssets throws with the
            // server's message.
            var failing = new CopernicClient(Configuration.Instance, "/copernic/unknown/");
            Assert.False(await failing.AddToExcelUniverse(new[] { "cash/CHF" }.ToList()));
            var message = await Assert.ThrowsAsync<RexcelKnownException>(() => failing.GetMainUniverseAssets());
            Assert.Equal("Route not served by the stand-in", message.Message);
        }

        [Fact]
        public async Task ScenarioClientPagesFiltersAndSurfacesDetail()
        {
            var client = new ScenarioClient(Configuration.Instance);

            var all = await client.GetScenarios();
            var simple = await client.GetScenarios(StressScenarioType.Simple);
            // All nine scenarios come back unfiltered; filtering on Simple leaves ids 7, 8 and 9.
            Assert.Equal(9, all.Count);
            Assert.Equal(new[] { 7, 8, 9 }, simple.Select(s => s.Id));
            Assert.Contains(await client.GetStressDrivers(), d => d.Id == "GOLD" && d.ShockTypes.Contains("relative"));

            // a type the service does not know: its "detail" is what the user sees
            var unknownType = (StressScenarioType)Activator.CreateInstance(typeof(StressScenarioType), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { "monte-carlo" }, null);
            // StressScenarioType's non-public string constructor makes a value the service
            // rejects; its detail text becomes the exception message.
            var error = await Assert.ThrowsAsync<RexcelKnownException>(() => client.GetScenarios(unknownType));
            Assert.Equal("Unknown stress scenario type monte-carlo", error.Message);
        }

        [Fact]
        public async Task R1C1ClientGivesTemplatesAndSynchronizationMode()
        {
            var client = new R1C1Client(Configuration.Instance);

            var templates = await client.GetTemplates("2.0", "Excel");
            Assert.NotEmpty(templates.Categories);
            Assert.Contains(templates.Templates, t => t.Categories.Contains(templates.Categories[0].Name));
            // The fixture's server has auto-sync off, unlike the server AddinTests switches on.
            Assert.False((await client.GetSynchronizationMode()).HasAutoSync);
        }

        [Fact]
        public async Task GenericHttpClientSendsHeadersAndMapsFailures()
        {
            using (var server = new RecordingServer())
            {
                var client = new GenericHttpClient(Configuration.Instance, "/x/", server.Url);
                await client.DoGet<object>("ping");
                Assert.Equal(ApiFixture.ApiKey, server.LastHeaders["apikey"]);
                Assert.StartsWith("Rexcel/", server.LastHeaders["User-Agent"]);

                // Changing the header after the client exists affects the next call, so the header
                // is read per request.
                ApiFixture.UseApiKey("other-key");
                await client.DoGet<object>("ping");
                Assert.Equal("other-key", server.LastHeaders["apikey"]);

                // A 403 maps to UnauthorizedException, while a 500 maps to
                // GenericHttpClientException carrying the raw body.
                server.Status = 403;
                await Assert.ThrowsAsync<UnauthorizedException>(() => client.DoGet<object>("ping"));
                server.Status = 500;
                server.Body = "{\"message\":\"boom\"}";
                var failure = await Assert.ThrowsAsync<GenericHttpClientException>(() => client.DoGet<object>("ping"));
                Assert.Equal("{\"message\":\"boom\"}", failure.Content);

                // With no auth header, UnauthorizedException is thrown even though the server
                // would still answer 500.
                AuthenticationConfiguration.Instance.ClearAuthHeader();
                await Assert.ThrowsAsync<UnauthorizedException>(() => client.DoGet<object>("ping"));
            }

            ApiFixture.UseApiKey(ApiFixture.ApiKey);
            // Built on an unused port, the test expects this client to reach the fixture's server
            // once the configured URL is set after construction.
            var moved = new GenericHttpClient(Configuration.Instance, "/copernic/", "http://127.0.0.1:1");
            Configuration.Instance.SetIxdariaURL(_api.Server.Url);
            Assert.NotNull((await moved.DoGet<object>("me")).Content);
        }

        [Fact]
        public async Task ConnectionTesterTellsSuccessAuthenticationAndNetwork()
        {
            Assert.True((await ConnectionTester.TestConnection(ApiFixture.ApiKey)).Success);
            Assert.Equal(ConnectionStatus.ErrorType.Authentication, (await ConnectionTester.TestConnection("wrong")).Error);

            var port = ApiFixture.FreePort();
            var nothing = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };
            // Nothing listens on a freshly freed port, so the failure is classed as Network, not
            // Authentication.
            Assert.Equal(ConnectionStatus.ErrorType.Network, (await ConnectionTester.TestConnection(nothing)).Error);

            // The key-only overload uses the configured URL, so pointing it at the dead port also
            // gives Network; the URL is restored afterwards.
            Configuration.Instance.SetIxdariaURL(nothing.BaseAddress.ToString());
            Assert.Equal(ConnectionStatus.ErrorType.Network, (await ConnectionTester.TestConnection(ApiFixture.ApiKey)).Error);
            Configuration.Instance.SetIxdariaURL(_api.Server.Url);
        }
    }
}
