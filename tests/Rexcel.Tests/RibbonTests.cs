/*
 * Drives each ribbon button through ExcelStandIn.Click, the way Excel would call it, then checks
 * the window, message box, pane or formula result that follows. Windows are found in
 * Application.OpenForms, and every read or write of their controls goes through On, which runs the
 * work on the control's thread with Control.Invoke. All tests share the ApiFixture server and the
 * Configuration singleton. Each test therefore restores in a finally block the URL, key, auth
 * method, proxy or asset pairs it changed, and the constructor resets URL and key before each
 * test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ExcelDna.Integration;
using Ixdaria.Rexcel.Addin.Gui;
using Ixdaria.Rexcel.Addin.Gui.Components;
using Ixdaria.Rexcel.Addin.Gui.Forms;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Config.AssetProxy;
using Ixdaria.Rexcel.Common.Config.WebProxy;
using Microsoft.Office.Interop.Excel;
using Xunit;
using static Rexcel.Tests.ApiFixture;
using Application = Microsoft.Office.Interop.Excel.Application;
using AuthenticationManager = Ixdaria.Rexcel.Addin.Services.Authentication.AuthenticationManager;
using OAuthService = Ixdaria.Rexcel.Addin.Services.Authentication.OAuthService;
using Button = System.Windows.Forms.Button;
using Label = System.Windows.Forms.Label;
using TextBox = System.Windows.Forms.TextBox;

namespace Rexcel.Tests
{
    /// <summary>The jobs of the ribbon, each through its button as Excel calls it; windows show under Xvfb.</summary>
    [Collection("api")]
    public class RibbonTests
    {
        /// <summary>
        /// Fixture shared by the "api" collection; its server URL is what every test restores the
        /// configuration to.
        /// </summary>
        private readonly ApiFixture _api;

        public RibbonTests(ApiFixture api)
        {
            _api = api;
            // xUnit builds a new instance for every test, so these two calls run before each one
            // and undo what an earlier test left in the singleton configuration.
            Configuration.Instance.SetIxdariaURL(api.Server.Url);
            Configuration.Instance.SetApiKey(ApiKey);
        }

        [Fact]
        public void ApiKeyWindowTestsTheKeyAndSavesItForTheNextFormula()
        {
            // The same formula in the same cell R1 shows first the failure after a wrong key is
            // saved, then the currency after the right one.
            const string formula = "=elAssetCurrency({\"CH0012032048\"})";
            var window = Show<AuthenticationForm>("apiKeyButton");
            try
            {
                // The window opens on the ApiKey method with the key the constructor stored; both
                // values are read in one Invoke as a tuple.
                Assert.Equal(("ApiKey", ApiKey), On(window, () => ((string)Find<ComboBox>(window, "authMethod").SelectedItem, Find<TextBox>(window, "apiKey").Text)));
                Assert.Equal("Connection successful", TestKey(window, ApiKey));
                // After this test run the text box still holds "wrong-key", so the save below
                // stores that key and the next formula gives #N/A.
                Assert.Equal("Authentication failed: check the API key", TestKey(window, "wrong-key"));
                On(window, () => Find<Button>(window, "save").PerformClick());
                Assert.False(window.Visible);
                Assert.Equal(ExcelError.ExcelErrorNA, Formula("R1", formula)[0, 0]);

                // Reopening the window and saving the right key shows that a saved key applies to
                // the very next formula.
                window = Show<AuthenticationForm>("apiKeyButton");
                On(window, () =>
                {
                    Find<TextBox>(window, "apiKey").Text = ApiKey;
                    Find<Button>(window, "save").PerformClick();
                });
                Assert.Equal("CHF", Formula("R1", formula)[0, 0]);
            }
            finally
            {
                // Puts the good key back even when an assertion fails while "wrong-key" is saved.
                Configuration.Instance.SetApiKey(ApiKey);
            }
        }

        [Fact]
        public async Task NetworkWindowSendsTheNextCallToTheNewServerThroughTheProxy()
        {
            // Port 0 lets the system pick a free loopback port; the listener plays the HTTP proxy,
            // and its port is read back from LocalEndpoint below.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            // Accepts one connection, keeps its first line (a client talking to a proxy sends the
            // absolute URL there) and answers 502 so the add-in's call ends at once.
            var requestLine = Task.Run(() =>
            {
                using (var client = proxy.AcceptTcpClient())
                {
                    var line = new StreamReader(client.GetStream()).ReadLine();
                    var answer = Encoding.ASCII.GetBytes("HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    client.GetStream().Write(answer, 0, answer.Length);
                    return line;
                }
            });
            var window = Show<SettingsForm>("networkButton");
            try
            {
                // The window is prefilled with the server URL currently configured.
                Assert.Equal(_api.Server.Url, On(window, () => Find<TextBox>(window, "serverUrl").Text));
                On(window, () =>
                {
                    // The host never has to resolve: the request only reaches the local listener,
                    // so the request line proves both the new URL and the proxy were used.
                    Find<TextBox>(window, "serverUrl").Text = "http://ixdaria.test:8080";
                    Find<TextBox>(window, "proxyAddress").Text = "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port;
                    Find<Button>(window, "save").PerformClick();
                });
                // Only the request this formula triggers matters; its result is ignored.
                Formula("R2", "=elAssetName({\"CH0012032048\"})");
                Assert.Equal("POST http://ixdaria.test:8080/cerberus/assets/bulk HTTP/1.1", await requestLine);
            }
            finally
            {
                // Restores the server and an empty proxy configuration for the other tests, then
                // frees the port.
                Configuration.Instance.SetIxdariaURL(_api.Server.Url);
                Configuration.Instance.SetWebProxy(new WebProxyConfig());
                proxy.Stop();
            }
        }

        [Fact]
        public void AssetProxyWindowSavesAPairThatElAssetProxyThenReturns()
        {
            var window = Show<AssetProxySetupForm>("assetProxyButton");
            try
            {
                On(window, () =>
                {
                    // One grid row: the source ISIN first, then the ISIN it is replaced by.
                    Find<DataGridView>(window, "assets").Rows.Add("DE0007164600", "CH0012032048");
                    Find<Button>(window, "save").PerformClick();
                });
                // elAssetProxy returns the replacement with the "isin/" prefix added.
                Assert.Equal("isin/CH0012032048", Formula("R3", "=elAssetProxy(\"DE0007164600\")")[0, 0]);
                // the file that "open asset proxy settings" hands to the system's editor
                Assert.Contains("isin/DE0007164600,isin/CH0012032048", File.ReadAllLines(Configuration.Instance.GetAssetProxyConfigurationPath()));
            }
            finally
            {
                // Saving an empty list removes the pair so later formulas see no mapping.
                AssetProxyConfig.Instance.SaveAssets(new List<AssetProxy>());
            }
        }

        [Fact]
        public void AboutWindowShowsTheVersionAndTheDocumentation()
        {
            var window = Show<AboutForm>("aboutButton");
            // Version and link text are read in one Invoke.
            Assert.Equal(("2.0.0.0", "https://docs.ixdaria.example/rexcel"),
                On(window, () => (Find<Label>(window, "version").Text, Find<LinkLabel>(window, "documentation").Text)));
            // After the close button the form is no longer visible.
            On(window, () => Find<Button>(window, "close").PerformClick());
            Assert.False(window.Visible);
        }

        [Fact]
        public void RefreshButtonsRecalculateTheSheetTheWorkbookOrAllAfterConfirmation()
        {
            // The same formula goes into R5 of three sheets in two workbooks so each refresh scope
            // can be told apart.
            const string formula = "=elAssetProxy(\"DE0007164600\")";
            var application = (Application)ExcelDnaUtil.Application;
            var book = application.ActiveWorkbook;
            var sheet = (Worksheet)book.ActiveSheet;
            // The mapping is set before the formulas are entered, so all three cells start at
            // isin/CH0012032048.
            UseProxy("CH0012032048");
            Formula("R5", formula);
            // Excel activates a newly added sheet or workbook, so each following Formula call
            // fills R5 of the new one.
            var otherSheet = book.Worksheets.Add();
            Formula("R5", formula);
            var otherBook = application.Workbooks.Add();
            Formula("R5", formula);
            var sheets = new[] { sheet, otherSheet, (Worksheet)otherBook.ActiveSheet };
            // Reads R5 of the three sheets in a fixed order: first sheet, second sheet, other
            // book.
            string[] Values() => sheets.Select(s => (string)s.Range["R5"].Value).ToArray();
            try
            {
                // Changing the mapping alone changes no cell; only a refresh does.
                UseProxy("US0378331005");
                // The other book is active, so only its sheet recalculates and the first two keep
                // the old value.
                ExcelStandIn.Click("refreshWorksheetButton");
                Assert.Equal(new[] { "isin/CH0012032048", "isin/CH0012032048", "isin/US0378331005" }, Values());

                // With the first book active, refreshFileButton recalculates both of its sheets.
                book.Activate();
                ExcelStandIn.Click("refreshFileButton");
                Assert.Equal(new[] { "isin/US0378331005", "isin/US0378331005", "isin/US0378331005" }, Values());

                UseProxy("CH0038863350");
                // Cancel on the confirmation leaves every value as it was; the returned text is
                // the box's caption.
                Assert.Equal("You are about to refresh all formulas in Excel", ClickAndAnswer("refreshAllButton", DialogResult.Cancel));
                Assert.Equal(new[] { "isin/US0378331005", "isin/US0378331005", "isin/US0378331005" }, Values());
                // OK recalculates every open workbook, so all three take the newest mapping.
                ClickAndAnswer("refreshAllButton", DialogResult.OK);
                Assert.Equal(new[] { "isin/CH0038863350", "isin/CH0038863350", "isin/CH0038863350" }, Values());
            }
            finally
            {
                // Closes the extra book, reactivates the first sheet so later formulas land there,
                // and clears the mapping.
                otherBook.Close();
                sheet.Activate();
                AssetProxyConfig.Instance.SaveAssets(new List<AssetProxy>());
            }
        }

        [Fact]
        public void ErrorHelperButtonShowsAndHidesThePane()
        {
            // Counts visible forms titled "Error helper", so a second pane or a hidden one would
            // show in the count.
            int VisiblePanes() => OpenForms().Count(form => form.Text == "Error helper" && form.Visible);
            // getEnabled is the ribbon callback Excel uses to ask whether a button is enabled.
            Assert.True((bool)ExcelStandIn.GetControlState("errorHelperButton", "getEnabled"));
            Assert.Equal(0, VisiblePanes());
            ExcelStandIn.Click("errorHelperButton");
            Assert.Equal(1, VisiblePanes());
            // Refreshing keeps the one pane open and opens no other.
            ExcelStandIn.Click("refreshErrorHelperButton");
            Assert.Equal(1, VisiblePanes());
            // A second click on the same button hides the pane again.
            ExcelStandIn.Click("errorHelperButton");
            Assert.Equal(0, VisiblePanes());
        }

        [Fact]
        public void SynchronizeButtonLoadsTheUniverseOrLeavesItUnloaded()
        {
            const string formula = "=elAssetName({\"CH0012032048\"})";
            try
            {
                // The button stays disabled until the universe limiter is turned on by a formula.
                Assert.False((bool)ExcelStandIn.GetControlState("synchronizeButton", "getEnabled"));
                Formula("R8", "=AdmelEnableUniverseLimiter()");
                Assert.True((bool)ExcelStandIn.GetControlState("synchronizeButton", "getEnabled"));

                // no server: the synchronization fails and the universe is no longer loaded
                Configuration.Instance.SetIxdariaURL("http://127.0.0.1:" + FreePort());
                // The caption is "Universe" whether the synchronization fails or succeeds.
                Assert.Equal("Universe", ClickAndAnswer("synchronizeButton", DialogResult.OK));
                // The URL is restored before the formula, so the #N/A comes from the unloaded
                // universe and not from an unreachable server.
                Configuration.Instance.SetIxdariaURL(_api.Server.Url);
                Assert.Equal(ExcelError.ExcelErrorNA, Formula("S8", formula)[0, 0]);
                Assert.Equal("The Universe is not loaded correctly", ErrorHelper.Instance.GetError("Sheet1", "S8").Error.Message);

                // Against the real server the synchronization succeeds and the same formula
                // returns the asset's name.
                Assert.Equal("Universe", ClickAndAnswer("synchronizeButton", DialogResult.OK));
                Assert.Equal("Roche Holding AG", Formula("S8", formula)[0, 0]);
            }
            finally
            {
                Configuration.Instance.SetIxdariaURL(_api.Server.Url);
                // Turns the limiter off so the following tests are not restricted to a universe.
                Formula("R8", "=AdmelDisableUniverseLimiter()");
            }
        }

        [Fact]
        public void OAuthLoginAndLogoutSwitchTheRibbonButtons()
        {
            const string formula = "=elAssetCurrency({\"CH0012032048\"})";
            var oAuth = AuthenticationManager.Instance.GetOAuthService();
            // Set by the handler below; only the last step of the test waits on it.
            var statusChanged = new ManualResetEventSlim();
            OAuthService.AuthenticationStatusEventHandler onStatusChanged = sender => statusChanged.Set();
            // SignIn talks to the auth domain over plain http, so that domain must be the
            // ApiFixture server's host and port.
            Assert.True(new Uri(_api.Server.Url).Authority == Configuration.Instance.GetAuthDomain(), "the sign-in domain (setting AuthDomain) is the API stand-in's");
            try
            {
                // Tuple order is Api key, Login, Logout visibility; with the ApiKey method only
                // the key button shows.
                Assert.Equal((true, false, false), Buttons());
                var window = Show<AuthenticationForm>("apiKeyButton");
                On(window, () =>
                {
                    // Choosing OAuth and saving shows Login and hides the key button, before any
                    // sign-in.
                    Find<ComboBox>(window, "authMethod").SelectedItem = "OAuth";
                    Find<Button>(window, "save").PerformClick();
                });
                Assert.Equal((false, true, false), Buttons());

                ExcelStandIn.Click("loginButton");
                // The login click opens a visible form titled "Authentication" that holds the web
                // component.
                var pane = OpenForms().Single(form => form.Text == "Authentication" && form.Visible);
                // the sign-in page posts back to /authorize, which redirects the browser to https://{authDomain}/mobile?code=…
                var redirect = SignIn();
                var component = On(pane, () => pane.Controls.OfType<OAuthWebComponent>().Single());
                // The component is given the redirect as if its browser had navigated there and
                // must accept it.
                Assert.True(On(component, () => component.HandleNavigation(redirect)));
                // The sign-in finishes asynchronously; waits up to 10 s for the ribbon to show
                // only Logout.
                Assert.True(SpinWait.SpinUntil(() => Buttons() == (false, false, true), 10000));
                Assert.True(oAuth.IsLoggedIn());
                Assert.False(pane.Visible);
                Assert.Equal("CHF", Formula("R9", formula)[0, 0]);
                // a key saved meanwhile is kept for later: the signed-in user's header stays
                Configuration.Instance.SetApiKey("wrong-key");
                Assert.Equal("CHF", Formula("R9", formula)[0, 0]);

                // what the refresh job does when the token expires: a new token, still accepted
                var header = AuthenticationConfiguration.Instance.GetAuthHeader().Value;
                oAuth.RefreshToken();
                // The new token arrives asynchronously, so the header is polled until it differs.
                Assert.True(SpinWait.SpinUntil(() => AuthenticationConfiguration.Instance.GetAuthHeader().Value != header, 10000));
                Assert.Equal("CHF", Formula("R9", formula)[0, 0]);

                ExcelStandIn.Click("logoutButton");
                Assert.False(oAuth.IsLoggedIn());
                // Logout leaves an empty stored refresh token.
                Assert.Equal("", Configuration.Instance.GetRefreshToken());
                Assert.Equal((false, true, false), Buttons());
                // The signed-in header is gone and the key saved earlier is still "wrong-key", so
                // the formula fails again.
                Assert.Equal(ExcelError.ExcelErrorNA, Formula("R9", formula)[0, 0]);

                // at the next start the stored refresh token is rejected: the ribbon is told and offers the login
                Configuration.Instance.SetAuthMethod("ApiKey");
                Configuration.Instance.SetRefreshToken("expired-refresh-token");
                oAuth.AuthenticationStatusChanged += onStatusChanged;
                Configuration.Instance.SetAuthMethod("OAuth");
                Assert.True(statusChanged.Wait(10000));
                Assert.Equal((false, true, false), Buttons());
            }
            finally
            {
                // Detached so the handler cannot fire during later tests.
                oAuth.AuthenticationStatusChanged -= onStatusChanged;
                Configuration.Instance.SetAuthMethod("ApiKey");
                Configuration.Instance.SetApiKey(ApiKey);
            }
        }

        [Fact]
        public void PortalButtonOpensTheUniversePageForTheAuthenticationMethod()
        {
            // With no browser registered, Mono starts the url as a program found on PATH: a script at that path records it.
            var folder = Path.Combine(Path.GetTempPath(), "rexcel-portal-" + Guid.NewGuid());
            // Each script run appends its page to this file, so the file's lines record which urls
            // were opened and in what order.
            var opened = Path.Combine(folder, "opened.txt");
            foreach (var page in new[] { "login", "login?oauth=true" })
            {
                // The url's segments become nested folders under folder, ending in a file named
                // after the page, so the url read as a path from folder names this script.
                var script = Path.Combine(folder, "https:", "portal.example", "universe", "#", page);
                Directory.CreateDirectory(Path.GetDirectoryName(script));
                // The page text is quoted so the "?" and "=" in the OAuth page are written
                // literally.
                File.WriteAllText(script, $"#!/bin/sh\necho '{page}' >> '{opened}'\n");
                // The script must be executable before the click; WaitForExit makes sure chmod has
                // finished.
                Process.Start("chmod", $"+x \"{script}\"").WaitForExit();
            }

            var path = Environment.GetEnvironmentVariable("PATH");
            // Prepended with the Unix separator ":" so the lookup finds these scripts before
            // anything else.
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                ExcelStandIn.Click("portalButton");
                // Under the ApiKey method the click opens the plain login page.
                Assert.True(SpinWait.SpinUntil(() => File.Exists(opened), 10000));
                Configuration.Instance.SetAuthMethod("OAuth");
                ExcelStandIn.Click("portalButton");
                // With OAuth the second click adds the oauth=true page; the line order ties each
                // page to its method.
                Assert.True(SpinWait.SpinUntil(() => File.Exists(opened) && File.ReadAllLines(opened).Length == 2, 10000));
                Assert.Equal(new[] { "login", "login?oauth=true" }, File.ReadAllLines(opened));
            }
            finally
            {
                // Restores PATH for the rest of the process.
                Environment.SetEnvironmentVariable("PATH", path);
                Configuration.Instance.SetAuthMethod("ApiKey");
                Configuration.Instance.SetApiKey(ApiKey);
            }
        }

        /// <summary>Clicks a ribbon button and returns the window it shows.</summary>
        private static TForm Show<TForm>(string buttonId) where TForm : Form
        {
            ExcelStandIn.Click(buttonId);
            // Single throws when no visible form or several of that type exist, so a window left
            // open by another step fails the test.
            return OpenForms().OfType<TForm>().Single(form => form.Visible);
        }

        /// <summary>Clicks a button that asks with a message box, answers it and returns the box's caption.</summary>
        private static string ClickAndAnswer(string buttonId, DialogResult answer)
        {
            // The click runs on a worker task because the button blocks in its modal box until it
            // is answered; meanwhile this thread finds the box.
            var click = Task.Run(() => ExcelStandIn.Click(buttonId));
            Form box = null;
            // The only modal visible form is the message box; the assignment inside the lambda
            // keeps it for the answer.
            Assert.True(SpinWait.SpinUntil(() => (box = OpenForms().FirstOrDefault(form => form.Modal && form.Visible)) != null, 10000));
            var caption = On(box, () =>
            {
                // Setting DialogResult on a modal form closes it, which returns from the box and
                // lets the click finish.
                box.DialogResult = answer;
                return box.Text;
            });
            // Waits for the click so the work it starts after the answer is done before the caller
            // asserts.
            Assert.True(click.Wait(10000));
            return caption;
        }

        /// <summary>
        /// Types the key, clicks test and returns the status label once it no longer reads
        /// "Testing...", waiting at most 15 s.
        /// </summary>
        private static string TestKey(Form window, string key)
        {
            On(window, () =>
            {
                Find<TextBox>(window, "apiKey").Text = key;
                Find<Button>(window, "test").PerformClick();
            });
            string status = null;
            Assert.True(SpinWait.SpinUntil(() => (status = On(window, () => Find<Label>(window, "status").Text)) != "Testing...", 15000));
            return status;
        }

        /// <summary>Visible: Api key, Login, Logout buttons.</summary>
        private static (bool, bool, bool) Buttons()
        {
            // Each value is what the getVisible callback returns for that button, in the order Api
            // key, Login, Logout.
            return ((bool)ExcelStandIn.GetControlState("apiKeyButton", "getVisible"), (bool)ExcelStandIn.GetControlState("loginButton", "getVisible"),
                (bool)ExcelStandIn.GetControlState("logoutButton", "getVisible"));
        }

        /// <summary>Signs in at the sign-in page of the auth domain as the browser would; returns where the page redirects.</summary>
        private static Uri SignIn()
        {
            var authDomain = Configuration.Instance.GetAuthDomain();
            var query = "response_type=code&client_id=" + Configuration.Instance.GetClientId() + "&redirect_uri=" +
                        Uri.EscapeDataString("https://" + authDomain + "/mobile") + "&login=1";
            // AllowAutoRedirect is off so the response's Location is returned instead of being
            // followed to the https address.
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            using (var response = client.GetAsync("http://" + authDomain + "/authorize?" + query).Result)
            {
                return response.Headers.Location;
            }
        }

        private static void UseProxy(string proxyId)
        {
            // Replaces the whole mapping with the single pair DE0007164600 to proxyId.
            AssetProxyConfig.Instance.SaveAssets(new List<AssetProxy> { new AssetProxy("DE0007164600", proxyId) });
        }

        /// <summary>
        /// Copies OpenForms into a list so forms opening or closing meanwhile do not break the
        /// enumeration.
        /// </summary>
        private static List<Form> OpenForms() => System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList();

        /// <summary>
        /// Searches nested child controls; Single requires exactly one control of that name, and
        /// the cast throws on a different type.
        /// </summary>
        private static TControl Find<TControl>(Form form, string name) where TControl : Control => (TControl)form.Controls.Find(name, true).Single();

        /// <summary>
        /// Invoke runs the work on the thread that owns the control, blocks until done and returns
        /// the result as object, cast back here.
        /// </summary>
        private static T On<T>(Control control, Func<T> work) => (T)control.Invoke(work);

        private static void On(Control control, Action work) => control.Invoke(work);
    }
}
