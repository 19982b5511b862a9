/*
 * Request for backtest time series: a portfolio, a rebalancing strategy string, a string date
 * window and a list of keyed measure entries.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.RealizedMeasures
{
    public class BacktestRequest
    {
        public BacktestContext Context { get; set; }
        public BacktestStrategy Strategy { get; set; }
        public Portfolio Portfolio { get; set; }

        public class BacktestContext
        {
            public List<BacktestContextEntry> Measures { get; set; }
            public BacktestContextDates Dates { get; set; }
        }

        public class BacktestStrategy
        {
            public string Rebalancing { get; set; }
        }

        public class BacktestContextDates
        {
            public string Start { get; set; }
            public string End { get; set; }
        }

        /// <summary>
        /// Beyond the fields of an ex-post entry, each backtest entry adds Sampling and a nullable
        /// MetricPeriod; Annualized and MetricPeriod may be left unset.
        /// </summary>
        public class BacktestContextEntry
        {
            public string Key { get; set; }
            public string Measure { get; set; }
            public string MeasureType { get; set; }
            public bool? Annualized { get; set; }
            public string Sampling { get; set; }
            public int? MetricPeriod { get; set; }
        }
    }
}
