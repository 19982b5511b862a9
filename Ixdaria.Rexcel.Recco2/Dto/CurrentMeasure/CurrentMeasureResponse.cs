/*
 * Response whose results extend MetricResult with a list of risk-factor values; each value is
 * nullable, so a single factor may have none.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.CurrentMeasure
{
    public class CurrentMeasureResponse
    {
        public IReadOnlyList<CurrentMeasureResult> Results { get; set; }

        public class CurrentMeasureResult : MetricResult
        {
            public List<RiskFactorValue> RiskFactorValues { get; set; }
        }

        public class RiskFactorValue
        {
            public double? Value { get; set; }
        }
    }
}
