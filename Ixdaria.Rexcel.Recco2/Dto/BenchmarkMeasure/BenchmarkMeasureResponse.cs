/*
 * Response holding the benchmark-measure results as a read-only MetricResult list.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.BenchmarkMeasure
{
    public class BenchmarkMeasureResponse
    {
        public IReadOnlyList<MetricResult> Results { get; set; }
    }
}
