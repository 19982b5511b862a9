/*
 * Request pairing a portfolio with a benchmark portfolio, a scenarios filter and a context of
 * measure options.
 */
namespace Ixdaria.Rexcel.Recco2.Dto.BenchmarkMeasure
{
    public class BenchmarkMeasureRequest
    {
        public BenchmarkMeasureContext Context { get; set; }
        public Portfolio Portfolio { get; set; }
        public Portfolio Benchmark { get; set; }
        public ScenariosFilter Scenarios { get; set; }
        
        public class BenchmarkMeasureContext
        {
            /// <summary>
            /// All context options are nullable, so a caller can leave any of them unset.
            /// </summary>
            public double? ConfidenceLevel { get; set; }
            public bool? Annualized { get; set; }
            public int? ScalingHorizon { get; set; }
            public bool? LiquidityAdjusted { get; set; }
        }
    }
}
