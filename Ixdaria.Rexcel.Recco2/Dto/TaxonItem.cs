namespace Ixdaria.Rexcel.Recco2.Dto
{
    /// <summary>Taxon of a position in one taxonomy (taxonomy = column of the taxon matrix; taxon is '/'-separated).</summary>
    public class TaxonItem
    {
        public string Taxonomy { get; }
        public string Taxon { get; }

        /// <summary>
        /// Both values are stored as given, null included; the '/' parts are not split or checked.
        /// </summary>
        public TaxonItem(string taxonomy, string taxon)
        {
            Taxonomy = taxonomy;
            Taxon = taxon;
        }
    }
}
