/*
 * A metric result that also records its taxon result type.
 */
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Recco2.Dto
{
    public class TaxonsResult : MetricResult {
        public MetricResultTaxonsType Type { get; set; }
    }
}
