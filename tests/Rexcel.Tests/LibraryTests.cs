/*
 * Drives the library pane through ExcelStandIn: the ribbon's libraryButton opens a form titled
 * Library, and its trees and lists are read back as strings. Every access to pane controls goes
 * through On, which runs the work on the pane's UI thread with Control.Invoke, since WinForms
 * controls belong to the thread that created them. The test also checks that recently opened
 * stress tests are saved, and that a fresh Configuration reloads them. Selecting a cell holding a
 * stress formula selects that formula's scenario in the tree.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ExcelDna.Integration;
using Ixdaria.Rexcel.Common.Config;
using Xunit;
using static Rexcel.Tests.ApiFixture;

namespace Rexcel.Tests
{
    /// <summary>The library pane, through the ribbon's Library button; the pane shows under Xvfb.</summary>
    [Collection("api")]
    public class LibraryTests
    {
        public LibraryTests(ApiFixture api)
        {
            Configuration.Instance.SetIxdariaURL(api.Server.Url);
            Configuration.Instance.SetApiKey(ApiKey);
        }

        [Fact]
        public void LibraryShowsTemplatesAndScenariosKeepsRecentStressTestsAndFollowsTheSelectedCell()
        {
            ExcelStandIn.Click("libraryButton");
            // Single fails if no Library form, or more than one, is open.
            var pane = Application.OpenForms.Cast<Form>().Single(form => form.Text == "Library");
            Assert.True(pane.Visible);
            Assert.Equal(new[] { "Risk: Portfolio risk overview | Stress test report", "Stress tests: Stress test report" }, Tree(pane, "templates"));

            // The second tab holds the scenario tree and the stress driver list.
            On(pane, () => Find<TabControl>(pane, "contexts").SelectedIndex = 1);
            Assert.Equal(new[]
            {
                "Historical scenarios: 1 - Global Financial Crisis 2008 | 2 - Covid-19 crash 2020 | 3 - Rate shock 2022",
                "Propagated scenarios: 4 - Equity sell-off | 5 - Rates +200bp | 6 - Gold rally",
                "Simple scenarios: 7 - Equities -10% | 8 - Bonds -5% | 9 - Gold -15%"
            }, Tree(pane, "scenarios"));
            Assert.Equal(new[]
            {
                "EQUITY_WORLD - World equity markets (relative, absolute)", "GOLD - Gold price (relative, absolute)",
                "GOVT_BONDS - Government bond prices (relative, absolute)"
            }, Items(pane, "stressDrivers"));

            // Opening 2, 4 and then 2 again leaves each scenario once, most recent first, listed
            // by name without its id.
            Open(pane, "2 - Covid-19 crash 2020");
            Open(pane, "4 - Equity sell-off");
            Open(pane, "2 - Covid-19 crash 2020");
            var recent = new[] { "Covid-19 crash 2020", "Equity sell-off" };
            Assert.Equal(recent, Items(pane, "recentStressTests"));
            // A fresh Configuration from the non-public constructor shows that the recent list was
            // saved, not just kept in memory.
            var restarted = (Configuration)Activator.CreateInstance(typeof(Configuration), true);
            Assert.Equal(recent, restarted.GetRecentStressTests().ToArray());

            // The scenario id is the third argument of elStressScenario ("5") and the second of
            // elScenarioPnl ("8"); selecting each cell selects that scenario in the tree.
            ExcelStandIn.Enter("K2", "=elStressScenario(\"pnl\",\"portfolio\",\"5\",{\"CH0012032048\"},{10},\"CHF\",\"amount\")");
            ExcelStandIn.Enter("K3", "=elScenarioPnl({\"CH0012032048\"},\"8\",\"portfolio\",{10},\"CHF\",\"amount\")");
            ExcelStandIn.Select("K2");
            Assert.Equal("5 - Rates +200bp", On(pane, () => Find<TreeView>(pane, "scenarios").SelectedNode.Text));
            ExcelStandIn.Select("K3");
            Assert.Equal("8 - Bonds -5%", On(pane, () => Find<TreeView>(pane, "scenarios").SelectedNode.Text));

            // A second click hides the pane rather than closing it, so its Visible property can
            // still be read.
            ExcelStandIn.Click("libraryButton");
            Assert.False(On(pane, () => pane.Visible));
        }

        /// <summary>Selects a scenario and presses Open, as a user does.</summary>
        private static void Open(Form pane, string scenario)
        {
            // Returns a dummy value because On takes a Func and returns its result.
            On(pane, () =>
            {
                var tree = Find<TreeView>(pane, "scenarios");
                // Searches only nodes one level below the groups; Single throws unless exactly one
                // has this text.
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(group => group.Nodes.Cast<TreeNode>()).Single(node => node.Text == scenario);
                Find<Button>(pane, "openStressTest").PerformClick();
                return true;
            });
        }

        /// <summary>Each group of a tree as "group: item | item".</summary>
        private static string[] Tree(Form pane, string name) => On(pane, () => Find<TreeView>(pane, name).Nodes.Cast<TreeNode>()
            .Select(group => group.Text + ": " + string.Join(" | ", group.Nodes.Cast<TreeNode>().Select(node => node.Text))).ToArray());

        private static string[] Items(Form pane, string name) => On(pane, () => Find<ListBox>(pane, name).Items.Cast<string>().ToArray());

        /// <summary>
        /// Searches nested controls by name; the cast throws if the control has another type.
        /// </summary>
        private static TControl Find<TControl>(Form form, string name) where TControl : Control => (TControl)form.Controls.Find(name, true).Single();

        private static T On<T>(Control control, Func<T> work) => (T)control.Invoke(work);
    }
}
