/*
 * Request body for a risk measure call: a context that picks the measure type and its options, the
 * portfolio, and a scenarios filter. Every option in the context is nullable, so each one can be
 * left unset.
 */
namespace Ixdaria.Rexcel.Recco2.Dto.RiskMeasure
{
    public class RiskMeasureRequest
    {
        public RiskMeasureContext Context { get; set; }
        public Portfolio Portfolio { get; set; }
        public ScenariosFilter Scenarios { get; set; }
        
        public class RiskMeasureContext {
            public string MeasureType { get; set; }
            public double? ConfidenceLevel { get; set; }
            public bool? Annualized { get; set; }
            public int? ScalingHorizon { get; set; }
            public bool? LiquidityAdjusted { get; set; }
        }
    }
}
