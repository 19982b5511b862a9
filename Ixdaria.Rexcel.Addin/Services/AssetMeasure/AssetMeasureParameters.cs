/*
 * Turns a list of asset resources into asset-measure requests. Entries with no resource or outside
 * the universe are dropped, duplicates are removed, and the rest are split by Batch(100). Each
 * batch becomes one AssetMeasureRequest whose Assets carry the resource ids.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdaria.Rexcel.Addin.Services.RiskMetric;
using Ixdaria.Rexcel.Addin.Services.Universe;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Recco2.Dto.AssetMeasure;

namespace Ixdaria.Rexcel.Addin.Services.AssetMeasure
{
    public class AssetMeasureParameters
    {
        public List<AssetResource> Resources { get; set; }
        public string AssetMeasureType { get; set; }

        public IEnumerable<AssetMeasureRequest> ToAssetMeasureRequests()
        {
            // Distinct uses the equality that AssetResource defines, or reference equality if it
            // defines none. ToList fixes the filtered set before batching.
            return Resources.Where(rawResource => rawResource?.Resource != null)
                .Where(assetResource => UniverseService.Instance.IsInUniverse(assetResource, false))
                .Distinct()
                .ToList()
                .Batch(100).Select(resources => new AssetMeasureRequest()
                {
                    Assets = resources.Select(rawResource => new AssetMeasureRequest.Asset()
                    {
                        Id = rawResource.Resource
                    }).ToList()
                });
        }
    }
}
