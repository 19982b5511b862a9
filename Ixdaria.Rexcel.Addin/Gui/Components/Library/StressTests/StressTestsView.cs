using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Ixdaria.Rexcel.Forecast.dto;

namespace Ixdaria.Rexcel.Addin.Gui.Components.Library.StressTests
{
    /// <summary>Stress scenarios grouped by type, the stress drivers and the recently opened stress tests.</summary>
    public class StressTestsView : UserControl, IStressTestsView
    {
        private readonly ListBox _recentStressTests = new ListBox { Name = "recentStressTests", Dock = DockStyle.Top, Height = 80 };
        /// <summary>
        /// HideSelection is false so the highlighted scenario stays visible while focus is in the
        /// worksheet.
        /// </summary>
        private readonly TreeView _scenarios = new TreeView { Name = "scenarios", Dock = DockStyle.Fill, HideSelection = false };
        private readonly ListBox _stressDrivers = new ListBox { Name = "stressDrivers", Dock = DockStyle.Bottom, Height = 100 };

        public event OpenStressTestDetailsEventHandler StressTestDetailsOpened;

        public StressTestsView()
        {
            var openButton = new Button { Name = "openStressTest", Text = "Open", AutoSize = true };
            openButton.Click += (sender, e) => OpenStressTest(_scenarios.SelectedNode);
            var copyButton = new Button { Name = "copyScenarioId", Text = "Copy scenario id", AutoSize = true };
            copyButton.Click += (sender, e) =>
            {
                // Group nodes carry no Scenario, so the button does nothing for them.
                if (_scenarios.SelectedNode?.Tag is Scenario scenario)
                {
                    CopyToClipboard(scenario.Id.ToString());
                }
            };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35 };
            buttons.Controls.AddRange(new Control[] { openButton, copyButton });
            _scenarios.NodeMouseDoubleClick += (sender, e) => OpenStressTest(e.Node);
            // Recent entries are matched by scenario name, and the first node with that name wins.
            // With nothing selected, no scenario opens.
            _recentStressTests.DoubleClick += (sender, e) => OpenStressTest(FindScenarioNode(node => ((Scenario)node.Tag).Name == (string)_recentStressTests.SelectedItem));
            // Docking is applied in reverse order of addition. The tree, added first, fills the
            // space the others leave. Each label sits above its list, and the buttons sit at the
            // very bottom.
            Controls.Add(_scenarios);
            Controls.Add(_recentStressTests);
            Controls.Add(new Label { Text = "Recent stress tests", Dock = DockStyle.Top, Height = 20 });
            Controls.Add(new Label { Text = "Stress drivers", Dock = DockStyle.Bottom, Height = 20 });
            Controls.Add(_stressDrivers);
            Controls.Add(buttons);
        }

        public void CopyToClipboard(string scenarioId)
        {
            Clipboard.SetText(scenarioId);
        }

        /// <summary>Clears and rebuilds the group's scenarios.</summary>
        public void AddScenarios(string group, List<Scenario> scenarios)
        {
            // The group node is keyed by its label, so a reload rebuilds it rather than adding a
            // second node.
            var groupNode = _scenarios.Nodes[group] ?? _scenarios.Nodes.Add(group, group);
            groupNode.Nodes.Clear();
            foreach (var scenario in scenarios)
            {
                groupNode.Nodes.Add(new TreeNode(scenario.Id + " - " + scenario.Name) { Tag = scenario });
            }

            groupNode.Expand();
        }

        public void AddStressDrivers(List<StressDriver> stressDrivers)
        {
            _stressDrivers.Items.Clear();
            // Each line reads "id - description (shock types)", with the shock types
            // comma-separated.
            _stressDrivers.Items.AddRange(stressDrivers
                .Select(driver => (object)$"{driver.Id} - {driver.Description} ({string.Join(", ", driver.ShockTypes)})").ToArray());
        }

        /// <summary>Selects and highlights the scenario.</summary>
        public void ShowStressTest(int stressTestId)
        {
            var node = FindScenarioNode(n => ((Scenario)n.Tag).Id == stressTestId);
            if (node != null)
            {
                _scenarios.SelectedNode = node;
                node.EnsureVisible();
            }
        }

        public void SetRecentStressTestList(List<string> stressTests)
        {
            _recentStressTests.Items.Clear();
            _recentStressTests.Items.AddRange(stressTests.ToArray<object>());
        }

        private void OpenStressTest(TreeNode node)
        {
            if (!(node?.Tag is Scenario scenario))
            {
                return;
            }

            _scenarios.SelectedNode = node;
            StressTestDetailsOpened?.Invoke(this, scenario.Name);
        }

        private TreeNode FindScenarioNode(Func<TreeNode, bool> predicate)
        {
            // Searches only the scenarios under each group. Group nodes have no Scenario Tag and
            // would break the predicates' casts.
            return _scenarios.Nodes.Cast<TreeNode>().SelectMany(group => group.Nodes.Cast<TreeNode>()).FirstOrDefault(predicate);
        }
    }
}
