/*
 * Optional TRUE/FALSE flag that adds aggregated weights per taxon to the result, defaulting to
 * FALSE.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class ShowAggregatedWeightsAttribute : ElExcelArgumentAttribute
    {
        public ShowAggregatedWeightsAttribute()
            : base("ShowAggregatedWeights", "Additionally show the aggregated weights per taxon in the result", true, BooleanFalse, BooleanValues)
        { }
    }
}
