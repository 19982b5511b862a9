/*
 * Response whose nested results GetMetricResults flattens into plain MetricResult objects.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixdaria.Rexcel.Recco2.Dto.RealizedMeasures
{
    public class ExPostMeasureResponse
    {
        public IReadOnlyList<ExPostMeasureResult> Results { get; set; }

        /// <summary>
        /// Each inner value becomes one MetricResult carrying the outer result's Key and Status, so
        /// the inner Key is dropped; two results with three and two values give five entries. A
        /// null Results or Values list makes LINQ throw.
        /// </summary>
        public IReadOnlyList<MetricResult> GetMetricResults()
        {
            return Results.SelectMany(result => result.Values.Select(value => value.ToMetricResult(result.Status, result.Key))).ToList();
        }

        public class ExPostMeasureResult
        {
            public string Key { get; set; }
            public IReadOnlyList<ExPostMeasureMetricResult> Values { get; set; }
            public Status Status { get; set; }
        }

        public class ExPostMeasureMetricResult
        {
            public string Key { get; set; }
            public double? Value { get; set; }

            public MetricResult ToMetricResult(Status status, string key)
            {
                return new MetricResult() {Key = key, Status = status, Value = Value};
            }
        }
    }
}
