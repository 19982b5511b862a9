/*
 * Exercises the loaded add-in end to end by entering worksheet formulas through
 * ApiFixture.Formula, then checking the cells, the ErrorHelper entries and the headers a server
 * receives. All tests share one ApiFixture through the "api" collection. Configuration and
 * AuthenticationConfiguration are process-wide singletons, so the constructor resets the API key
 * header and the URL to the fixture's ApiServer before each test. Tests that switch servers or
 * authentication restore the fixture's URL and key in finally blocks, so a failed assertion does
 * not leave later tests pointed elsewhere. Cells flattens a result grid row by row so whole
 * spilled arrays compare as one string array.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ExcelDna.Integration;
using Ixdaria.Rexcel.Addin.Gui;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Config.AssetProxy;
using Ixdaria.Rexcel.Common.Utils;
using Ixdaria.Rexcel.Copernic;
using IxdariaApi;
using Microsoft.Office.Interop.Excel;
using Xunit;
using static Rexcel.Tests.ApiFixture;

namespace Rexcel.Tests
{
    /// <summary>The add-in as Excel loads it: each job through the worksheet functions typed in cells.</summary>
    [Collection("api")]
    public class AddinTests
    {
        /// <summary>
        /// Kept so tests that point Configuration at another server can return it to the fixture's
        /// server afterwards.
        /// </summary>
        private readonly ApiFixture _api;

        public AddinTests(ApiFixture api)
        {
            _api = api;
            // A previous test may have left a different key or URL in the shared singletons, so
            // each test starts from the fixture's values.
            UseApiKey(ApiKey);
            Configuration.Instance.SetIxdariaURL(api.Server.Url);
        }

        /// <summary>The grid as Excel shows it, row by row.</summary>
        public static string[] Cells(object[,] grid) => grid.Cast<object>().Select(ExcelStandIn.Text).ToArray();

        [Fact]
        public void LoadingSetsUpLogsProxiesErrorHelperAuthenticationAndUniverse()
        {
            string log;
            // FileShare.ReadWrite lets the file open even if the add-in's logger still holds it
            // for writing.
            using (var reader = new StreamReader(new FileStream(Path.Combine(SettingsFolder, "logs", "rexcel.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                log = reader.ReadToEnd();
            }

            // These lines are written while the add-in loads, so the log must be read after the
            // fixture has loaded it.
            Assert.Contains("No proxy server configured", log);
            Assert.Contains("Auth method: ApiKey", log);
            Assert.Contains("Universe service status: Disabled type: manual", log);
            // The fixture creates a log file dated eight days back before loading, so its absence
            // shows that loading removed old logs.
            Assert.False(File.Exists(OldLogFile));
            Assert.True(File.Exists(Configuration.Instance.GetAssetProxyConfigurationPath()));
            Assert.True(ErrorHelper.Instance.Enabled);
        }

        [Fact]
        public void SetApiKeyAndSetJwtAuthenticateTheNextCall()
        {
            const string formula = "=elAssetCurrency({\"CH0012032048\"})";
            try
            {
                // The wrong key applies to the next call: it answers #N/A and records its error
                // under Sheet1!B2, the cell that made the call.
                Formula("A2", "=admelSetApiKey(\"wrong-key\")");
                Assert.Equal(ExcelError.ExcelErrorNA, Formula("B2", formula)[0, 0]);
                Assert.Equal("Problem with authorization", ErrorHelper.Instance.GetError("Sheet1", "B2").Error.Message);
                Assert.Equal("update key, new value is test-key", Formula("A2", "=admelSetApiKey(\"test-key\")")[0, 0]);
                Assert.Equal("CHF", Formula("B2", formula)[0, 0]);

                // the bearer token is used once its method is: until then the key stays
                Assert.Equal("JWT updated", Formula("A2", "=admelSetJwt(\"wrong-jwt\")")[0, 0]);
                // The stored bad JWT has no effect while the auth method is still ApiKey, so the
                // call still succeeds.
                Assert.Equal("CHF", Formula("B2", formula)[0, 0]);
                // Switching the method makes the stored wrong JWT take effect, giving #N/A until
                // the fixture's Jwt is set.
                Configuration.Instance.SetAuthMethod("Jwt");
                Assert.Equal(ExcelError.ExcelErrorNA, Formula("B2", formula)[0, 0]);
                Formula("A2", $"=admelSetJwt(\"{Jwt}\")");
                Assert.Equal("CHF", Formula("B2", formula)[0, 0]);
            }
            finally
            {
                // Restores both the method and the key whatever failed, because later tests assume
                // ApiKey authentication with the fixture key.
                Configuration.Instance.SetAuthMethod("ApiKey");
                Formula("A2", $"=admelSetApiKey(\"{ApiKey}\")");
            }
        }

        [Fact]
        public void UniverseLimiterRejectsAssetsOutsideTheUniverseOrAddsThemWithAutoSync()
        {
            // A separate server, so adding an asset to its universe does not change the universe
            // the fixture's server gives other tests.
            var server = new ApiServer(FreePort(), ApiKey); // a universe of its own
            server.Start();
            Configuration.Instance.SetIxdariaURL(server.Url);
            // A column of two assets, one in the universe and one not, spills over B3:B4, so the
            // second asset's error is found under B4.
            const string formula = "=elAssetName({\"CH0012032048\";\"isin/DE0007164600\"})";
            try
            {
                Formula("A3", "=AdmelEnableUniverseLimiter()");
                Assert.Equal(new[] { "Roche Holding AG", "#N/A" }, Cells(Formula("B3", formula)));
                Assert.Equal("The asset [isin/DE0007164600] is not a part of your universe", ErrorHelper.Instance.GetError("Sheet1", "B4").Error.Message);

                // The limiter is entered again after HasAutoSync changes, because the test expects
                // the setting to be read when the limiter is enabled.
                server.HasAutoSync = true;
                Formula("A3", "=AdmelEnableUniverseLimiter()");
                Assert.Equal(new[] { "Roche Holding AG", "SAP SE" }, Cells(Formula("B3", formula)));
                var copernic = new CopernicClient(Configuration.Instance);
                // SpinUntil polls for up to 10000 ms, because the test lets the asset's addition
                // to the universe arrive after the cell already shows its name.
                Assert.True(SpinWait.SpinUntil(() => copernic.GetMainUniverseAssets().Result.Contains("isin/DE0007164600"), 10000));
            }
            finally
            {
                // Disables the limiter before restoring the URL and stopping the extra server, so
                // later formulas are not limited.
                Formula("A3", "=AdmelDisableUniverseLimiter()");
                Configuration.Instance.SetIxdariaURL(_api.Server.Url);
                server.Stop();
            }
        }

        [Fact]
        public void MarketDataNamesAndCurrenciesOfSeveralAssetsOneUnknown()
        {
            // An ISIN, a FIGI, a cash code and an ISIN the server does not know; the unknown one
            // gives "Unknown asset" in its own row while the others still get values.
            const string assets = "{\"CH0012032048\";\"BBG000BLNNH6\";\"cash/XAU\";\"isin/XS0000000009\"}";

            Assert.Equal(new[] { "245.6", "168.2", "1", "Unknown asset" }, Cells(Formula("C1", $"=elMarketData({assets},\"price\")")));
            // The second argument limits names to ten characters; a longer name keeps its first
            // ten and gains "...".
            Assert.Equal(new[] { "Roche Hold...", "Internatio...", "Gold (troy...", "Unknown as..." }, Cells(Formula("D1", $"=elAssetName({assets},10)")));
            Assert.Equal(new[] { "CHF", "USD", "XAU", "Unknown asset" }, Cells(Formula("E1", $"=elAssetCurrency({assets})")));
        }

        [Fact]
        public void HelpersAnswerWithoutRiskRoutes()
        {
            Assert.Equal(50.0, Formula("F1", "=elProxyCleanQuantities(100,50)")[0, 0]);
            // Compared to nine decimal places because the result is a floating-point computation.
            Assert.Equal(-3499.999, (double)Formula("F2", "=elFixedIncomeShift(10,500,2000,5,300)")[0, 0], 9);
            // The proxy list is shared on disk, so the finally block empties it again for other
            // tests.
            AssetProxyConfig.Instance.SaveAssets(new List<AssetProxy> { new AssetProxy("DE0007164600", "CH0012032048") });
            try
            {
                Assert.Equal("isin/CH0012032048", Formula("F3", "=elAssetProxy(\"isin/DE0007164600\")")[0, 0]);
            }
            finally
            {
                AssetProxyConfig.Instance.SaveAssets(new List<AssetProxy>());
            }

            Assert.Equal(new[] { "RiskFreeZCBonds", "RiskyZCBonds", "UnderlyingsSpot", "UnderlyingsVolatility", "Cash" }, Cells(Formula("G1", "=elEnumExposureTypes()")));
            // TRUE adds scenario names beside the ids, so the two-column grid flattens row by row
            // into id, name, id, name.
            Assert.Equal(new[] { "4", "Equity sell-off", "5", "Rates +200bp", "6", "Gold rally" }, Cells(Formula("H1", "=elStressScenarioIds(\"propagated\",TRUE)")));
            // Only the first row is checked: driver id, description and its shock types.
            Assert.Equal(new[] { "EQUITY_WORLD", "World equity markets", "relative, absolute" }, Cells(Formula("J1", "=elStressDriverIds(TRUE,TRUE)")).Take(3));
        }

        [Fact]
        public void ErrorHelperHoldsTheCellsErrorUntilTheFormulaIsCorrected()
        {
            // The misspelt type is recorded with the parameter's name, the given value and the
            // suggested spelling.
            Assert.Equal(ExcelError.ExcelErrorNA, Formula("K1", "=elStressScenarioIds(\"historicl\")")[0, 0]);
            var parameter = ErrorHelper.Instance.GetError("Sheet1", "K1").Error.Parameter;
            Assert.Equal(("StressScenarioType", "historicl", "historical"), (parameter.Name, parameter.Value, parameter.SuggestedValue));
            // An empty second argument counts as a missing mandatory parameter.
            Assert.Equal(ExcelError.ExcelErrorNA, Formula("K2", "=elFixedIncomeShift(10,)")[0, 0]);
            Assert.Equal("Missing mandatory parameter DV01", ErrorHelper.Instance.GetError("Sheet1", "K2").Error.Message);

            // Entering a valid formula in the same cell clears the error recorded for K1.
            Assert.Equal(1.0, Formula("K1", "=elStressScenarioIds(\"historical\")")[0, 0]);
            Assert.Null(ErrorHelper.Instance.GetError("Sheet1", "K1"));
        }

        [Fact]
        public void ARunningRequestShowsGettingDataThenItsValue()
        {
            // Enter returns before the request finishes, so the first value is the #GETTING_DATA
            // placeholder; Formula would have waited past it.
            Assert.Equal("#GETTING_DATA", ExcelStandIn.Enter("L1", "=elAssetName({\"US0378331005\"})")[0, 0]);
            Assert.True(ExcelStandIn.WaitForAsync(20000));
            Assert.Equal("Apple Inc", ExcelStandIn.GetGrid("L1")[0, 0]);
        }

        [Fact]
        public void CallsFromATemplateWorkbookCarryTheTemplateHeaders()
        {
            var application = (Application)ExcelDnaUtil.Application;
            var book = application.Workbooks.Add();
            var properties = (DocumentProperties)(object)book.CustomDocumentProperties;
            // These custom properties, named by TemplatesWatcher, mark the new workbook as a
            // template.
            properties.Add(TemplatesWatcher.NameProperty, false, 4, "Portfolio risk overview");
            properties.Add(TemplatesWatcher.VersionProperty, false, 1, 3);
            properties.Add(TemplatesWatcher.FileIdProperty, false, 4, "file-42");
            // Serves "{}" and records headers, so the test can check the headers the add-in sends.
            using (var server = new RecordingServer { Body = "{}" })
            {
                Configuration.Instance.SetIxdariaURL(server.Url);
                try
                {
                    // the template's properties are read when its workbook becomes active
                    application.Workbooks[1].Activate();
                    // Activating another workbook first makes activating the new book a real
                    // activation that reads its properties.
                    book.Activate();
                    Formula("A1", "=elAssetName({\"CH0012032048\"})");
                    Assert.Equal(new[] { "Portfolio risk overview", "3", "file-42" },
                        new[] { "Template-Name", "Template-Version", "Template-FileId" }.Select(name => server.LastHeaders[name]));

                    // Once the template workbook is closed, the test expects requests to carry no
                    // Template-Name header.
                    book.Close();
                    Formula("M1", "=elAssetName({\"CH0038863350\"})");
                    Assert.Null(server.LastHeaders["Template-Name"]);
                }
                finally
                {
                    // The test may fail before the book is closed, so it is closed here only if it
                    // is still open.
                    if (application.Workbooks.Contains(book))
                    {
                        book.Close();
                    }

                    Configuration.Instance.SetIxdariaURL(_api.Server.Url);
                }
            }
        }
    }
}
