/*
 * Response holding the asset-measure results as a read-only MetricResult list.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.AssetMeasure
{
    public class AssetMeasureResponse
    {
        public IReadOnlyList<MetricResult> Results { get; set; }
    }
}
