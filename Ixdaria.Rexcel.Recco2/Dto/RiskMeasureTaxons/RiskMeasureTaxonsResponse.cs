/*
 * Response of the taxon-aggregated risk measure call: results grouped by taxonomy.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.RiskMeasureTaxons
{
    public class RiskMeasureTaxonsResponse
    {
        public IReadOnlyList<MetricResultTaxons> Results { get; set; }
    }
}
