/*
 * Groups taxon-level metric results under the name of one taxonomy.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto
{
    public class MetricResultTaxons
    {
        public string Taxonomy { get; set; }
        public List<TaxonsResult> Results { get; set; }

    }
}
