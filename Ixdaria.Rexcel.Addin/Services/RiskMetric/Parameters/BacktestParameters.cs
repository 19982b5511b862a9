/*
 * Collects the inputs of a backtest and turns them into a lazily produced sequence of
 * BacktestRequest objects, one per portfolio that Resources.BuildMultiplePortfolioWith yields.
 * Every request in a run shares one context, holding a single measure entry and the date range,
 * and one strategy. A missing measure type, sampling frequency or annualization falls back to
 * Defaults. Validate runs before any request is produced.
 */
using System;
using System.Collections.Generic;
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Recco2.Enums;
using Ixdaria.Rexcel.Recco2.Dto.RealizedMeasures;
using static Ixdaria.Rexcel.Recco2.Dto.RealizedMeasures.BacktestRequest;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    public class BacktestParameters : BaseMeasureParameters
    {
        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public RebalancingFrequency RebalancingFrequency { get; set; }

        public SamplingFrequency SamplingFrequency { get; set; }

        public int? MetricPeriod { get; set; }

        public bool? Annualized { get; set; }

        /// <summary>
        /// As an iterator, the body runs only when the result is enumerated, and again on each new
        /// enumeration. Validate is included, so a position-level violation throws at the first
        /// MoveNext, not at this call.
        /// </summary>
        public IEnumerable<BacktestRequest> ToBacktestRequest()
        {
            Validate();

            var context = new BacktestContext
            {
                Measures = new List<BacktestContextEntry>
                {
                    new BacktestContextEntry
                    {
                        // The measure name serves as both the entry key and the measure;
                        // MetricPeriod has no default, so null stays null.
                        Key = Measure,
                        Measure = Measure,
                        MeasureType = (MeasureType?.Name ?? Defaults.MeasureType.Name),
                        Annualized = Annualized ?? Defaults.Annualized,
                        Sampling = (SamplingFrequency?.Name ?? Defaults.SamplingFrequency.Name),
                        MetricPeriod = MetricPeriod,
                    }
                },
                Dates = new BacktestContextDates
                {
                    Start = StartDate.FormatDate(),
                    End = EndDate?.FormatDate()
                }
            };

            // Unlike the context fields, rebalancing gets no default: a null RebalancingFrequency
            // sends a null Rebalancing.
            var strategy = new BacktestStrategy
            {
                Rebalancing = RebalancingFrequency?.Name,
            };

            // The batch limit comes from the calculation level, so only position-level runs pass a
            // non-null limit.
            foreach (var portfolio in Resources.BuildMultiplePortfolioWith(Amounts, Currency, AmountScheme, GetBatchLimit()))
            {
                yield return new BacktestRequest
                {
                    Context = context,
                    Strategy = strategy,
                    Portfolio = portfolio
                };
            }
        }

        private void Validate()
        {
            if (CalculationLevel.IsPositions() && Resources.Count > 1)
            {
                throw new RexcelKnownException("Only one asset can be used for backtest at position level");
            }
        }
    }
}
