/*
 * Quartz job fired by the auto-sync trigger; it pushes queued assets through UniverseService and
 * logs any exception, so the returned task always completes.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Quartz;

namespace Ixdaria.Rexcel.Addin.Services.Universe
{
	internal class UniverseSynchronizationJob : IJob
	{
		private static readonly ILog Log =
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public Task Execute(IJobExecutionContext context)
		{
			try
			{
				UniverseService.Instance.Synchronize();
			}
			catch (Exception e)
			{
				Log.Error($"Error during universe synchronization: {e}");
			}

			return Task.CompletedTask;
		}
	}
}
