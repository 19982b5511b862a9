/*
 * Required argument for one or more benchmark asset identifiers, with the accepted identifier
 * kinds named in its help.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class BenchmarkAssetIdsAttribute : ElExcelArgumentAttribute
    {
        public BenchmarkAssetIdsAttribute() : base("BenchmarkAssetIds",
            "Benchmark's single or multiple asset identifiers (ISIN, FIGI, currency ISO, Ixdaria ID)")
        {
        }
    }
}
