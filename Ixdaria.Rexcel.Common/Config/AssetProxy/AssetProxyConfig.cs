using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Error;
using log4net;

namespace Ixdaria.Rexcel.Common.Config.AssetProxy
{
    /// <summary>
    /// The user's asset -> proxy mapping, a CSV file (header "AssetId,ProxyId", one pair per line, ',' or ';')
    /// at Configuration.GetAssetProxyConfigurationPath(). Ids are normalised like AssetResource ids.
    /// </summary>
    public class AssetProxyConfig
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string Header = "AssetId,ProxyId";

        public static AssetProxyConfig Instance { get; } = new AssetProxyConfig();

        private Dictionary<string, AssetProxy> _assets = new Dictionary<string, AssetProxy>();

        private AssetProxyConfig()
        {
        }

        /// <summary>
        /// Replaces the whole mapping with the file's content. A missing file is created with only
        /// the header line, which also empties the mapping.
        /// </summary>
        public void LoadAssets()
        {
            var path = Configuration.Instance.GetAssetProxyConfigurationPath();
            if (!File.Exists(path))
            {
                SaveAssets(new List<AssetProxy>());
                return;
            }

            var assets = new Dictionary<string, AssetProxy>();
            // Any line starting with "AssetId" in any case is treated as the header and skipped,
            // wherever it appears.
            var lines = File.ReadAllLines(path)
                .Where(line => !string.IsNullOrWhiteSpace(line) && !line.StartsWith("AssetId", StringComparison.OrdinalIgnoreCase));
            foreach (var line in lines)
            {
                // A line without a separator gives a single cell, so cells[1] throws
                // IndexOutOfRangeException and the line is skipped. Cells after the second are
                // ignored.
                var cells = line.Split(',', ';');
                try
                {
                    var assetProxy = new AssetProxy(AssetResource.ToApiId(cells[0]), AssetResource.ToApiId(cells[1]));
                    // If an asset appears twice, the later line replaces the earlier one.
                    assets[assetProxy.AssetId] = assetProxy;
                }
                catch (Exception e) when (e is ExplainedException || e is IndexOutOfRangeException)
                {
                    // Any other exception propagates out of LoadAssets, and the previous mapping
                    // stays in place.
                    Log.Warn($"Asset proxy line ignored: [{line}] {e.Message}");
                }
            }

            // The new mapping is swapped in only after every line has been read.
            _assets = assets;
            Log.Info($"Loaded {assets.Count} asset proxies from {path}");
        }

        public AssetProxy GetProxyAsset(string assetId)
        {
            // Returns null when the asset has no proxy.
            _assets.TryGetValue(AssetResource.ToApiId(assetId), out var assetProxy);
            return assetProxy;
        }

        public List<AssetProxy> GetAssets()
        {
            // Returns a new list on every call; edits to it persist only when passed to
            // SaveAssets.
            return _assets.Values.ToList();
        }

        public void SaveAssets(List<AssetProxy> assets)
        {
            // Ids that are equal after normalisation keep the last entry, as in LoadAssets.
            var byAsset = new Dictionary<string, AssetProxy>();
            foreach (var asset in assets)
            {
                var assetId = AssetResource.ToApiId(asset.AssetId);
                byAsset[assetId] = new AssetProxy(assetId, AssetResource.ToApiId(asset.ProxyId));
            }

            var path = Configuration.Instance.GetAssetProxyConfigurationPath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Always written with ',' even if the file was read with ';'.
            File.WriteAllLines(path, new[] { Header }.Concat(byAsset.Values.Select(asset => asset.AssetId + "," + asset.ProxyId)));
            // The in-memory mapping changes only after the file write has succeeded.
            _assets = byAsset;
        }
    }
}
