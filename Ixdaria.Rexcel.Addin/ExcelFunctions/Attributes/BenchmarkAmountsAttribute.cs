/*
 * Required argument for benchmark quantities or weights, matched by position to the specified
 * asset ids.
 */
namespace Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes
{
    public class BenchmarkAmountsAttribute : ElExcelArgumentAttribute
    {
        public BenchmarkAmountsAttribute() : base("BenchmarkAmounts",
            "Benchmark's asset quantities or weights in the same order as the specified asset ids") { }
    }
}
