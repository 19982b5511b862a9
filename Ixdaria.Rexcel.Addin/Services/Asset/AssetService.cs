/*
 * Reads one JSON field from each asset in a list and returns the values in the same order and
 * count as the input, so they can fill Excel cells. Assets in the universe are fetched in one bulk
 * call through _cerberusClient. Each input asset is then mapped to a number, a string, #N/A, the
 * UnknownAsset text, an empty string or an exception object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixdaria.Rexcel.Addin.Services.Universe;
using Ixdaria.Rexcel.Cerberus;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Config;
using ExcelDna.Integration;
using log4net;
using Newtonsoft.Json.Linq;

namespace Ixdaria.Rexcel.Addin.Services.Asset
{
    public class AssetService
    {
        public const string UnknownAsset = "Unknown asset";

        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly CerberusClient _cerberusClient;

        public AssetService(Configuration configuration)
        {
            _cerberusClient = new CerberusClient(configuration, "/cerberus/");
        }

        public IEnumerable<object> GetAssetsField(List<AssetResource> assets, string jsonPath)
        {
            // Only assets in the universe are requested, so the others are absent from bulkAssets
            // and fall through to the not-found branch below.
            var inUniverseAssets = assets.Where(assetResource =>
                UniverseService.Instance.IsInUniverse(assetResource, false));
            // .Result blocks until the bulk response arrives, so the fetch happens here. The
            // per-asset mapping below is deferred until the returned sequence is enumerated.
            var bulkAssets = _cerberusClient.GetRawAssets(inUniverseAssets).Result.Assets;
            return assets.Select(assetResource =>
            {
                if (assetResource == null)
                {
                    return "";
                }

                if (!bulkAssets.TryGetValue(assetResource.Resource, out var assetEntity))
                {
                    // The exception is returned as a cell value, not thrown, so one missing asset
                    // doesn't abort the whole column.
                    return new AssetNotFoundInUniverseException(assetResource.Resource,
                        assetResource.IsProxyAsset());
                }

                if (assetEntity.Status == 200)
                {
                    // jsonPath is applied with SelectToken to the asset's Data, and a path that
                    // selects nothing gives #N/A through ToObject.
                    var jTokenValue = ToObject(assetEntity.Data.SelectToken(jsonPath));
                    return assetResource.IsProxyAsset()
                        ? string.Format("proxy value: {0}", jTokenValue)
                        : jTokenValue;
                }

                // Any status other than 200 is logged and shown as the UnknownAsset text.
                Log.Warn(string.Format("Asset {0} not found. Status: {1}", assetResource, assetEntity.Status));
                return UnknownAsset;
            });
        }

        /// <summary>
        /// Integer and float tokens both become double, and any other token goes through
        /// ToObject&lt;string&gt;.
        /// </summary>
        private static object ToObject(JToken jToken)
        {
            if (jToken == null)
            {
                return ExcelError.ExcelErrorNA;
            }

            if (jToken.Type == JTokenType.Integer || jToken.Type == JTokenType.Float)
            {
                return jToken.ToObject<double>();
            }

            return jToken.ToObject<string>();
        }
    }
}
