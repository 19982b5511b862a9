using System.Collections.Generic;
using Ixdaria.Rexcel.Forecast.dto;

namespace Ixdaria.Rexcel.Addin.Gui.Components.Library.StressTests
{
    /// <summary>
    /// View of the stress tests tab, driven by StressTestsController.
    /// </summary>
    public interface IStressTestsView
    {
        /// <summary>
        /// Event raised to the <see cref="StressTestsController"/> when a stress test has been requested to be opened in details
        /// </summary>
        event OpenStressTestDetailsEventHandler StressTestDetailsOpened;

        /// <summary>
        /// Copies the given scenario ID to the clipboard
        /// </summary>
        /// <param name="scenarioId"></param>
        void CopyToClipboard(string scenarioId);

        /// <summary>
        /// Replaces the scenarios of the named group, creating the group if it is new.
        /// </summary>
        void AddScenarios(string group, List<Scenario> scenarios);

        void AddStressDrivers(List<StressDriver> stressDrivers);

        /// <summary>
        /// Selects the scenario with this id in the scenario list.
        /// </summary>
        void ShowStressTest(int stressTestId);

        /// <summary>
        /// Replaces the recent list with these names, most recent first.
        /// </summary>
        void SetRecentStressTestList(List<string> stressTests);
    }
}
