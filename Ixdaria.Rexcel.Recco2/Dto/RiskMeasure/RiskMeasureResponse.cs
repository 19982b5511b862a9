/*
 * Response of a risk measure call: a list of keyed metric results.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.RiskMeasure
{
    public class RiskMeasureResponse
    {
        public IReadOnlyList<MetricResult> Results { get; set; }
    }
}
