/*
 * Response nested three levels deep: each result has a Key, a Status and a metric list; each
 * metric has a Key and a time series; each point has a date string and a nullable value.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.RealizedMeasures
{
    public class BacktestResponse
    {
        public IReadOnlyList<BacktestsResult> Results { get; set; }

        public class BacktestsResult
        {
            public string Key { get; set; }
            public IReadOnlyList<BacktestMetricResult> Values { get; set; }
            public Status Status { get; set; }
        }

        public class BacktestMetricResult
        {
            public string Key { get; set; }
            public IReadOnlyList<BacktestTimeseries> Timeseries { get; set; }
        }

        public class BacktestTimeseries
        {
            public string Date { get; set; }
            public double? Value { get; set; }
        }
    }
}
