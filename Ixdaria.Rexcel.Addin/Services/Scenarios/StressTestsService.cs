/*
 * Fetches stress-test scenarios and stress drivers through a scenario client rooted at the
 * scenarios v1 path, and is shared through one static instance. The unfiltered scenario list is
 * fetched once and kept for the life of the instance. The typed scenario list and the drivers are
 * fetched again on every call and sorted by Id. Each call blocks on the client's task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Forecast;
using Ixdaria.Rexcel.Forecast.dto;
using log4net;

namespace Ixdaria.Rexcel.Addin.Services.Scenarios
{
	public class StressTestsService
	{
		private static readonly ILog Log =
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly ScenarioClient _scenarioClient;

		private readonly ScenariosCache _cache;

		public static StressTestsService Instance { get; protected set; }

		static StressTestsService()
		{
			Instance = new StressTestsService();
		}

		private StressTestsService()
			: this(Configuration.Instance)
		{
		}

		private StressTestsService(Configuration configuration)
			: this(new ScenarioClient(configuration, "/scenarios/v1/"))
		{
		}

		protected StressTestsService(ScenarioClient scenarioClient)
		{
			_scenarioClient = scenarioClient;
			_cache = new ScenariosCache();
		}

		/// <summary>
		/// A failed fetch leaves the cache null, so the next call retries. A successful fetch is
		/// never refreshed.
		/// </summary>
		public IReadOnlyList<Scenario> GetScenarios()
		{
			if (_cache.Scenarios == null)
				FetchAndStoreScenariosData();

			return _cache.Scenarios;
		}

		public IReadOnlyList<Scenario> GetScenarios(StressScenarioType type)
		{
			return _scenarioClient.GetScenarios(type).Result.OrderBy(scenario => scenario.Id).ToList();
		}

		public IReadOnlyList<StressDriver> GetStressDrivers()
		{
			return _scenarioClient.GetStressDrivers().Result.OrderBy(stressDriver => stressDriver.Id).ToList();
		}

		private void FetchAndStoreScenariosData()
		{
			try
			{
				Log.Info("Loading scenarios list...");
				// Null is passed as the type, and the list is stored unsorted, unlike the typed
				// overload whose result is ordered by Id.
				_cache.Scenarios = _scenarioClient.GetScenarios(null).Result;

				Log.Info($"Fetched {_cache.Scenarios.Count} scenarios");
			}
			catch (Exception e)
			{
				// Any failure, including one wrapped by the blocking Result, is logged by message
				// only and replaced with ScenariosNotLoadedException.
				Log.Error("Error while fetching scenarios: " + e.Message);
				throw new ScenariosNotLoadedException();
			}
		}

		private class ScenariosCache
		{
			public List<Scenario> Scenarios { get; set; }
		}
	}
}
