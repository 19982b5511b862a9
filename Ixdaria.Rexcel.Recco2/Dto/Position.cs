/*
 * One portfolio line: a key, an asset, an optional amount and a list of taxon items.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto
{
    public class Position
    {
        public string Key { get; set; }
        public string Asset { get; set; }
        public double? Amount { get; set; }
        public List<TaxonItem> Taxons { get; set; }
    }
}
