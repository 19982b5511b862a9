using System.Collections.Generic;
using ExcelDna.Integration;
using Ixdaria.Rexcel.Addin.Gui;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Config.AssetProxy;
using IxdariaApi;
using Xunit;
using static Rexcel.Tests.AddinTests;
using static Rexcel.Tests.ApiFixture;

namespace Rexcel.Tests
{
    /// <summary>The rules the worksheet functions rest on: how arguments are read, #N/A and the error helper, universe checks.</summary>
    [Collection("api")]
    public class AddinRulesTests
    {
        private readonly ApiFixture _api;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with the fixture's key
        /// and URL even if an earlier test left something else.
        /// </summary>
        public AddinRulesTests(ApiFixture api)
        {
            _api = api;
            UseApiKey(ApiKey);
            Configuration.Instance.SetIxdariaURL(api.Server.Url);
        }

        [Fact]
        public void ArgumentsAreReadAsUsersTypeThem()
        {
            // a blank in an asset range stays a blank row; a blank override falls back to the main quantity; ' separates thousands
            Assert.Equal(new[] { "Roche Holding AG", "", "International Business Machines Corp" }, Cells(Formula("N1", "=elAssetName({\"CH0012032048\";\"\";\"BBG000BLNNH6\"})")));
            Assert.Equal(1000.0, Formula("N4", "=elProxyCleanQuantities(\"1'000\",\" \")")[0, 0]);
            Assert.Equal(new[] { "7", "8", "9" }, Cells(Formula("N5", "=elStressScenarioIds(\" Simple \")")));

            // a value far from every allowed one gets no suggestion; a length that is no integer is explained
            Formula("N8", "=elStressScenarioIds(\"monte-carlo\")");
            Assert.Null(ErrorHelper.Instance.GetError("Sheet1", "N8").Error.Parameter.SuggestedValue);
            // A Length that is not an integer turns the whole call into #N/A, and the helper
            // records the rejected parameter, its value and the reason.
            Assert.Equal(ExcelError.ExcelErrorNA, Formula("N9", "=elAssetName({\"CH0012032048\"},\"ten\")")[0, 0]);
            var error = ErrorHelper.Instance.GetError("Sheet1", "N9").Error;
            Assert.Equal(("Length", "ten", "The field should contain an integer number."), (error.Parameter.Name, error.Parameter.Value, error.Explanation));
        }

        [Fact]
        public void AThrownErrorReplacesTheWholeResultAndServerFailuresAreUnexpected()
        {
            // The status and body are fixed for this server, so the expected explanation shows
            // that a 500 is reported by its status name, not by the "boom" message.
            using (var server = new RecordingServer { Status = 500, Body = "{\"message\":\"boom\"}" })
            {
                Configuration.Instance.SetIxdariaURL(server.Url);
                try
                {
                    Assert.Equal(new[] { "#N/A" }, Cells(Formula("P1", "=elAssetName({\"CH0012032048\";\"BBG000BLNNH6\"})")));
                    var error = ErrorHelper.Instance.GetError("Sheet1", "P1").Error;
                    Assert.Equal(("Unexpected error", "Problem while calling risk service (Error InternalServerError). Check logs for more information."),
                        (error.Message, error.Explanation));
                }
                finally
                {
                    // Restoring the URL here keeps later tests in the collection from calling the
                    // failing server, even when an assertion above throws.
                    Configuration.Instance.SetIxdariaURL(_api.Server.Url);
                }
            }
        }

        [Fact]
        public void UniverseChecksTellAnUnloadedUniverseAndCheckProxiesInPlaceOfAssets()
        {
            // The ExcelAddin universe lives in each ApiServer instance, so ids posted by other
            // tests cannot enter this one.
            var server = new ApiServer(FreePort(), ApiKey); // a universe of its own
            server.Start();
            Configuration.Instance.SetIxdariaURL(server.Url);
            try
            {
                // With a wrong key, Dispatch answers 401, so the limiter cannot load a universe
                // and the next call reports it as not loaded.
                UseApiKey("wrong-key");
                Formula("A5", "=AdmelEnableUniverseLimiter()");
                UseApiKey(ApiKey);
                Assert.Equal(ExcelError.ExcelErrorNA, Formula("Q1", "=elAssetName({\"CH0012032048\"})")[0, 0]);
                Assert.Equal("The Universe is not loaded correctly", ErrorHelper.Instance.GetError("Sheet1", "Q1").Error.Message);

                // Enabling the limiter again with the right key loads this server's universe.
                Formula("A5", "=AdmelEnableUniverseLimiter()");
                // Proxies are not followed in a chain: CH0038863350 maps to DE0007164600, and
                // because that asset is outside the universe the lookup fails. DE0007164600 itself
                // is shown through its proxy CH0012032048.
                AssetProxyConfig.Instance.SaveAssets(new List<AssetProxy> { new AssetProxy("CH0038863350", "DE0007164600"), new AssetProxy("DE0007164600", "CH0012032048") });
                // the error of one asset is #N/A in its own cell, its helper entry names the formula's cell
                Assert.Equal(new[] { "proxy value: Roche Holding AG", "#N/A" }, Cells(Formula("Q3", "=elAssetName({\"DE0007164600\";\"CH0038863350\"})")));
                // Q4 is the second row of the result written from Q3.
                var error = ErrorHelper.Instance.GetError("Sheet1", "Q4").Error;
                Assert.Equal(("Q3", "The proxy asset [isin/DE0007164600] is not a part of your universe"), (error.CallerAddress, error.Message));
            }
            finally
            {
                // Clear the proxies and disable the limiter so that later tests run without this
                // test's settings.
                AssetProxyConfig.Instance.SaveAssets(new List<AssetProxy>());
                Formula("A5", "=AdmelDisableUniverseLimiter()");
                Configuration.Instance.SetIxdariaURL(_api.Server.Url);
                server.Stop();
            }
        }
    }
}
