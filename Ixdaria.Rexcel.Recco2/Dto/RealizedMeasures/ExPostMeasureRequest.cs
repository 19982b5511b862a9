/*
 * Request for ex-post measures over a date window, shaped like BacktestRequest except that its
 * measure entries lack Sampling and MetricPeriod.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.RealizedMeasures
{
    public class ExPostMeasureRequest
    {
        public ExPostMeasureContext Context { get; set; }
        public ExPostMeasureStrategy Strategy { get; set; }
        public Portfolio Portfolio { get; set; }

        public class ExPostMeasureContext
        {
            public List<ExPostMeasureContextEntry> Measures { get; set; }
            public ExPostMeasureContextDates Dates { get; set; }
        }

        public class ExPostMeasureStrategy
        {
            public string Rebalancing { get; set; }
        }

        public class ExPostMeasureContextDates
        {
            public string Start { get; set; }
            public string End { get; set; }
        }

        /// <summary>
        /// Each entry names a measure and a measure type under its own Key; Annualized is nullable,
        /// so it can be left unset.
        /// </summary>
        public class ExPostMeasureContextEntry
        {
            public string Key { get; set; }
            public string Measure { get; set; }
            public string MeasureType { get; set; }
            public bool? Annualized { get; set; }
        }
    }
}
