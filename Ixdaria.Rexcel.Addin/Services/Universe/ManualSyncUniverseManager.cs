/*
 * Universe manager that checks assets against a local copy of the main universe. The copy is
 * fetched from the Copernic client when the manager is built and again on each Synchronize, and
 * lookups are plain set membership on AssetResource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Utils;
using Ixdaria.Rexcel.Copernic;
using log4net;

namespace Ixdaria.Rexcel.Addin.Services.Universe
{
	public class ManualSyncUniverseManager : IUniverseManager
	{
		private static readonly ILog Log =
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly CopernicClient _copernicClient;
		private bool _assetsLoaded;

		public ManualSyncUniverseManager() : this(new CopernicClient(Configuration.Instance, "/copernic/"))
		{
		}

		private HashSet<AssetResource> _universeAssets = new HashSet<AssetResource>();

		public ManualSyncUniverseManager(CopernicClient copernicClient)
		{
			_copernicClient = copernicClient;
			LoadUniverse();
		}

		public bool IsInUniverse(AssetResource assetResource)
		{
			if (!_assetsLoaded)
			{
				throw new UniverseNotLoadedException();
			}

			return _universeAssets.Contains(assetResource);
		}

		public bool Synchronize()
		{
			return LoadUniverse();
		}

		private bool LoadUniverse()
		{
			try
			{
				var assets = _copernicClient.GetMainUniverseAssets().Result;

				_universeAssets =
					assets.Select(asset => new AssetResource(asset))
						.ToHashSet();

				// An empty universe counts as not loaded, so IsInUniverse then throws
				// UniverseNotLoadedException instead of returning false. Any fetch error likewise
				// clears both the set and the flag.
				_assetsLoaded = _universeAssets.Any();
				Log.Info($"Loaded {_universeAssets.Count} assets from Universe");
			}
			catch (Exception e)
			{
				_assetsLoaded = false;
				_universeAssets = new HashSet<AssetResource>();
				Log.Error("Error while getting Universe: " + e.Message);
			}

			return _assetsLoaded;
		}

		public void Dispose()
		{
		}
	}
}
