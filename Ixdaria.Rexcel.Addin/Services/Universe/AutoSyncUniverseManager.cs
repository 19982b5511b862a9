/*
 * Universe manager that accepts every asset at once and defers the real check to a background
 * push. Each looked-up resource is queued in a shared set. A Quartz job that repeats at the
 * configured interval calls back through UniverseService to Synchronize. Synchronize drains the
 * set and asks the Copernic client to add those assets to the Excel universe, re-queuing the batch
 * if the push reports failure. The lock on the set keeps lookups and the job's drain from
 * interleaving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Copernic;
using log4net;
using Quartz;
using Quartz.Impl;

namespace Ixdaria.Rexcel.Addin.Services.Universe
{
	public class AutoSyncUniverseManager : IUniverseManager
	{
		private static readonly ILog Log =
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		protected readonly HashSet<string> AssetsToSynchronize = new HashSet<string>();

		private IScheduler _scheduler;
		private readonly CopernicClient _copernicClient;

		public AutoSyncUniverseManager() : this(new CopernicClient(Configuration.Instance, "/copernic/"))
		{
		}

		protected AutoSyncUniverseManager(CopernicClient copernicClient)
		{
			_copernicClient = copernicClient;
			// Any scheduler is shut down first, waiting for running jobs, before a fresh one gets
			// the job. ScheduleJob is async void, so the constructor returns before scheduling
			// finishes, and scheduling errors are only logged.
			StopJob().Wait();
			ScheduleJob();
		}

		public bool IsInUniverse(AssetResource assetResource)
		{
			lock (AssetsToSynchronize)
			{
				AssetsToSynchronize.Add(assetResource.Resource);
			}

			return true;
		}

		public bool Synchronize()
		{
			var assetsToFetch = GetAssetsToSynchronization().ToList();
			if (assetsToFetch.Count == 0)
				return true;

			Log.Info("Running synchronization for assets: " + string.Join(", ", assetsToFetch) + "...");

			// Blocks on the client call. A false result merges the drained assets back with any
			// queued meanwhile. An exception propagates, and the batch is not re-queued.
			var result = _copernicClient.AddToExcelUniverse(assetsToFetch).Result;
			if (!result)
			{
				lock (AssetsToSynchronize)
				{
					AssetsToSynchronize.UnionWith(assetsToFetch);
				}
			}

			return result;
		}

		private IEnumerable<string> GetAssetsToSynchronization()
		{
			lock (AssetsToSynchronize)
			{
				// Copying and clearing happen under one lock, so an asset added during a run lands
				// in the next batch.
				var assets = new HashSet<string>(AssetsToSynchronize);
				AssetsToSynchronize.Clear();
				return assets;
			}
		}

		private async void ScheduleJob()
		{
			try
			{
				var scheduler = await GetScheduler();
				var job = BuildJobDetail();
				var trigger = BuildTrigger(Configuration.Instance.GetSynchronizationInterval());

				await scheduler.ScheduleJob(job, trigger);
			}
			catch (Exception e)
			{
				Log.Error("Scheduler error:");
				Log.Error(e);
			}
		}

		private async Task StopJob()
		{
			try
			{
				var scheduler = await GetScheduler();
				await scheduler.Shutdown(true);
			}
			catch (Exception e)
			{
				Log.Error("Scheduler error:");
				Log.Error(e);
			}
		}

		private async Task<IScheduler> GetScheduler()
		{
			if (_scheduler != null && !_scheduler.IsShutdown)
				return _scheduler;

			var factory = new StdSchedulerFactory();
			_scheduler = await factory.GetScheduler();
			await _scheduler.Start();

			return _scheduler;
		}

		private static IJobDetail BuildJobDetail()
		{
			return JobBuilder.Create<UniverseSynchronizationJob>()
				.WithIdentity(nameof(AutoSyncUniverseManager))
				.Build();
		}

		private static ITrigger BuildTrigger(int intervalTimeInSeconds)
		{
			Log.Info($"Building trigger with {intervalTimeInSeconds} seconds interval...");

			return TriggerBuilder.Create()
				.WithIdentity(nameof(AutoSyncUniverseManager))
				.StartNow()
				.WithSimpleSchedule(simpleScheduleBuilder =>
				{
					simpleScheduleBuilder
						.WithIntervalInSeconds(intervalTimeInSeconds)
						.RepeatForever();
				})
				.Build();
		}

		public void Dispose()
		{
			StopJob().Wait();
		}
	}
}
