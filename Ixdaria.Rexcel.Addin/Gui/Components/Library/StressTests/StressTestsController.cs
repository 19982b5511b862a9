/*
 * Fills the stress tests library view with scenarios grouped by type and with stress drivers, and
 * keeps the recent stress test list in step with the stored configuration. While the view is
 * visible, each Excel selection change is checked for a scenario id: the selected cell's formula
 * text goes through three extractors in turn, and the first id found among the scenarios loaded by
 * LoadData is shown in the view. LoadData is where the id cache gets filled, so selection lookups
 * depend on it having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ixdaria.Rexcel.Addin.Services.Scenarios;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Forecast.dto;
using Microsoft.Office.Interop.Excel;
using Ixdaria.Rexcel.Addin.Services.Worksheet;
using Scenario = Ixdaria.Rexcel.Forecast.dto.Scenario;

namespace Ixdaria.Rexcel.Addin.Gui.Components.Library.StressTests
{
  public class StressTestsController : ILibraryController
  {
    /// <summary>
    /// Label for the single group that collects scenarios whose type has no entry in
    /// _scenarioGroupLabels.
    /// </summary>
    private const string UnknownScenariosGroupLabel = "Others scenarios";
    /// <summary>
    /// Sorts scenarios by ascending id; used for the fallback group and for any known group without
    /// its own sort key.
    /// </summary>
    private static readonly Func<Scenario, long> DefaultSortField = scenario => scenario.Id;
    private readonly StressTestsService _stressTestsService;
    private readonly IStressTestsView _stressTestsView;
    private readonly RecentList _recentStressTests;
    private bool _visible;
    private bool _loaded;
    private readonly Dictionary<string, ScenarioGroup> _scenarioGroupLabels;
    private readonly List<ScenarioExtractor> _scenarioIdExtractors;
    private List<int> _scenarioIdsCache;

    public StressTestsController(IStressTestsView stressTestsView, StressTestsService stressTestsService, RecentList recentStressTests)
    {
      _stressTestsView = stressTestsView;
      _stressTestsService = stressTestsService;
      _recentStressTests = recentStressTests;
      // Keys are scenario type names and are matched against Scenario.Type when grouping.
      _scenarioGroupLabels = new Dictionary<string, ScenarioGroup>
      {
        { StressScenarioType.Historical.Name, new ScenarioGroup { DisplayName = "Historical scenarios" } },
        { StressScenarioType.Propagated.Name, new ScenarioGroup { DisplayName = "Propagated scenarios" } },
        { StressScenarioType.Simple.Name, new ScenarioGroup { DisplayName = "Simple scenarios" } }
      };
      // The order sets priority, because the first extractor that yields a known id wins.
      _scenarioIdExtractors = new List<ScenarioExtractor> { new SimpleIntExtractor(), new StressScenarioFormulaExtractor(), new ScenarioPnlFormulaExtractor() };
      _stressTestsView.StressTestDetailsOpened += OnStressTestDetailsOpened;
      ((Application)ExcelDna.Integration.ExcelDnaUtil.Application).SheetSelectionChange += OnSelectionChange;
    }

    private void OnStressTestDetailsOpened(object sender, string stressTestName)
    {
      // The entry is added, saved to the configuration, and then the view is refreshed from the
      // same list.
      _recentStressTests.AddEntry(stressTestName);
      Configuration.Instance.SetRecentStressTests(_recentStressTests.GetList());
      _stressTestsView.SetRecentStressTestList(_recentStressTests.GetList());
    }

    public void VisibilityChanged(bool visible)
    {
      _visible = visible;
    }

    public void LoadData()
    {
      AddAndStoreScenarios();
      AddStressDrivers();
      _loaded = true;
    }

    private void AddAndStoreScenarios()
    {
      var scenarios = _stressTestsService.GetScenarios();
      var scenariosGroupedByType = scenarios.GroupBy(scenario => scenario.Type);
      var unknownScenarios = new List<Scenario>();
      foreach (var scenariosGroup in scenariosGroupedByType)
      {
        // Known types each get their own group; all other types are pooled. Example: scenarios of
        // types Historical, A and B give a Historical group plus one fallback group holding the A
        // and B scenarios.
        if (_scenarioGroupLabels.TryGetValue(scenariosGroup.Key, out ScenarioGroup scenarioGroup))
        {
          // Each known group is sorted by its SortingField, which is the id unless set otherwise.
          var groupScenarios = scenariosGroup.OrderBy(scenarioGroup.SortingField).ToList();
          _stressTestsView.AddScenarios(scenarioGroup.DisplayName, groupScenarios);
        }
        else
        {
          unknownScenarios.AddRange(scenariosGroup);
        }
      }

      if (unknownScenarios.Count > 0)
      {
        // The fallback group is sorted by id as a whole and added after all known groups.
        _stressTestsView.AddScenarios(UnknownScenariosGroupLabel, unknownScenarios.OrderBy(DefaultSortField).ToList());
      }

      _stressTestsView.SetRecentStressTestList(_recentStressTests.GetList());
      // Holds every loaded id for IsValidScenario and is replaced on each load.
      _scenarioIdsCache = scenarios.Select(scenario => scenario.Id).ToList();
    }

    private void AddStressDrivers()
    {
      var stressDrivers = _stressTestsService.GetStressDrivers();
      _stressTestsView.AddStressDrivers(stressDrivers.ToList());
    }

    public bool IsLoaded()
    {
      return _loaded;
    }

    private void OnSelectionChange(object worksheetTarget, Range range)
    {
      // Formula on a multi-cell selection returns an array rather than a string, so only
      // single-cell selections pass, and only while the view is visible.
      dynamic cellValue = range.Formula;
      if (!(_visible && cellValue is string))
      {
        return;
      }

      Worksheet worksheet = (Worksheet)worksheetTarget;
      foreach (ScenarioExtractor extractor in _scenarioIdExtractors)
      {
        dynamic scenarioId = extractor.TryGetValue(worksheet, cellValue);
        if (IsValidScenario(scenarioId))
        {
          // Stops at the first extractor whose id is known, so later extractors are not tried.
          _stressTestsView.ShowStressTest(scenarioId);
          break;
        }
      }
    }

    private bool IsValidScenario(int? scenarioId)
    {
      // Rejects both a failed extraction and an id that matches no loaded scenario.
      return scenarioId != null && _scenarioIdsCache.Contains(scenarioId.Value);
    }

    private class SimpleIntExtractor : ScenarioExtractor
    {
      public override int? TryGetValue(Worksheet worksheet, string cellValue)
      {
        // Handles a cell whose content is just a number; "42" yields 42 while "=42" fails to parse
        // and yields null.
        return GetIntOrNull(cellValue);
      }
    }

    private class StressScenarioFormulaExtractor : ScenarioExtractor
    {
      public override int? TryGetValue(Worksheet worksheet, string cellValue)
      {
        // Captures the third argument of elStressScenario when it is made only of quotes, $,
        // capital letters and digits. Example: =elStressScenario(A1,B1,"12",D1) captures "12" with
        // its quotes, and =elStressScenario(A1,B1,$C$3,D1) captures $C$3.
        var formulaValues =
          Regex.Match(cellValue, "elStressScenario\\([^,]+,[^,]+,([\"$A-Z0-9]+),.*\\)");
        if (!formulaValues.Success)
        {
          return null;
        }

        return GetIntOrNull(GetScenarioFromParameterOrNull(worksheet, formulaValues.Groups[1].Value));
      }
    }

    private class ScenarioPnlFormulaExtractor : ScenarioExtractor
    {
      public override int? TryGetValue(Worksheet worksheet, string cellValue)
      {
        // The first alternative takes a first argument without commas and the second a braced
        // array as the first argument; the second argument lands in group 1 or group 2. Example:
        // =elScenarioPnl({1,2},"7",A1) fails the first alternative and captures "7" with its
        // quotes in group 2.
        Match match = Regex.Match(cellValue,
          "elScenarioPnl\\([^,]+,([\"$A-Z0-9]+),.*\\)|elScenarioPnl\\({.+},([\"$A-Z0-9]+),.*\\)");
        if (!match.Success)
        {
          return null;
        }
        return GetIntOrNull(GetScenarioFromParameterOrNull(worksheet,
          match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value));
      }
    }

    private static int? GetIntOrNull(string value)
    {
      // A null or non-numeric string fails the parse and yields null.
      if (int.TryParse(value, out var result))
      {
        return result;
      }

      return null;
    }

    private static string GetScenarioFromParameterOrNull(Worksheet worksheet, string parameterValue)
    {
      try
      {
        // A quoted number is unwrapped, so "12" with its quotes gives 12.
        var m = Regex.Match(parameterValue, "\"([0-9]+)\"");
        if (m.Success)
        {
          return m.Groups[1].Value;
        }

        // Anything else is read as a cell address on the same sheet, and that cell's formula text
        // is returned; a cell holding 12 gives "12", while text that is not an address makes Range
        // throw and leads to null.
        return worksheet.Range[parameterValue].Formula;
      }
      catch (Exception)
      {
        // ignored
      }

      return null;
    }

    private abstract class ScenarioExtractor
    {
      public abstract int? TryGetValue(Worksheet worksheet, string cellValue);
    }

    private class ScenarioGroup
    {
      public string DisplayName { get; set; }
      /// <summary>
      /// Groups created without a sort key sort by id.
      /// </summary>
      public Func<Scenario, long> SortingField { get; set; } = DefaultSortField;
    }
  }
}
