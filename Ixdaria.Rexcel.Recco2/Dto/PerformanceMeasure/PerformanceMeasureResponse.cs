/*
 * Response holding the performance-measure results as a read-only MetricResult list.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.PerformanceMeasure
{
    public class PerformanceMeasureResponse
    {
        public IReadOnlyList<MetricResult> Results { get; set; }
    }
}
