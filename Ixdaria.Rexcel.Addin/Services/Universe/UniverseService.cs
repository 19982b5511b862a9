/*
 * Decides whether an asset may be used under the universe limiter. Init reads the limiter flag
 * from configuration and the sync mode from the R1C1 client, notifies subscribers, and swaps in an
 * auto or a manual manager. Lookups and Synchronize are then forwarded to that manager; with the
 * limiter off, every asset passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.R1C1;
using log4net;

namespace Ixdaria.Rexcel.Addin.Services.Universe
{
	public class UniverseService
	{
		private static readonly ILog Log =
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly R1C1Client _r1C1Client;

		protected IUniverseManager UniverseManager;
		private bool _limiterEnabled;
		private bool _autoSynchronizationEnabled;

		public static UniverseService Instance { get; protected set; }

		public event UniverseLimiterStatusChangedHandler UniverseLimiterStatusChanged;

		static UniverseService()
		{
			Instance = new UniverseService(new R1C1Client(Configuration.Instance, "/addin/v1/"));
		}

		protected UniverseService(R1C1Client client)
		{
			_r1C1Client = client;
		}

		public void Init()
		{
			_autoSynchronizationEnabled = HasAutoSynchronizationEnabled();
			_limiterEnabled = Configuration.Instance.IsUniverseLimiterEnabled();

			// Subscribers are notified after both flags are updated but before the managers are
			// swapped.
			UniverseLimiterStatusChanged?.Invoke(this);

			Log.Info("Universe service status: " + (_limiterEnabled ? "Enabled" : "Disabled") +
			         " type: " + (_autoSynchronizationEnabled ? "auto" : "manual"));

			UniverseManager?.Dispose();
			if (_limiterEnabled)
			{
				UniverseManager = _autoSynchronizationEnabled
					? (IUniverseManager) new AutoSyncUniverseManager()
					: new ManualSyncUniverseManager();
			}
		}

		public virtual bool IsInUniverse(AssetResource assetResource, bool throwExceptionIfNotFound = false)
		{
			// A null asset or an empty resource passes without consulting the manager. The manual
			// manager may still throw UniverseNotLoadedException even when
			// throwExceptionIfNotFound is false.
			if (!_limiterEnabled || string.IsNullOrEmpty(assetResource?.Resource)) return true;

			var isInUniverse = UniverseManager.IsInUniverse(assetResource);

			if (!isInUniverse && throwExceptionIfNotFound)
				throw new AssetNotFoundInUniverseException(assetResource.Resource);

			return isInUniverse;
		}

		public bool HasElementsOutsideUniverse(IEnumerable<AssetResource> assets)
		{
			// Uses the non-throwing lookup and stops at the first asset outside the universe.
			// Under auto sync every asset is in, so each one gets queued.
			return assets.Any(asset => !IsInUniverse(asset));
		}

		public bool Synchronize()
		{
			return UniverseManager.Synchronize();
		}

		public bool IsManualSynchronizationEnabled()
		{
			return _limiterEnabled && !_autoSynchronizationEnabled;
		}

		public bool HasAutoSynchronizationEnabled()
		{
			try
			{
				return _r1C1Client.GetSynchronizationMode().Result.HasAutoSync;
			}
			catch (Exception e)
			{
				Log.Error("Error while fetching user info: " + e.Message);
				// Any failure falls back to manual mode.
				return false;
			}
		}

		public delegate void UniverseLimiterStatusChangedHandler(object sender);
	}
}
