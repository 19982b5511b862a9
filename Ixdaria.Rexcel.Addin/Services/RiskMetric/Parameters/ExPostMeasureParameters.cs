/*
 * Builds ex-post measure requests from one measure, a required start date, an optional end date
 * and a rebalancing strategy, yielding one request per portfolio. The context and strategy are
 * created once, and every yielded request refers to those same two objects. Nothing is validated
 * here, and an unset end date or rebalancing frequency is sent as null.
 */
using System;
using System.Collections.Generic;
using Ixdaria.Rexcel.Recco2.Dto.RealizedMeasures;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    using ExPostMeasureContext = Recco2.Dto.RealizedMeasures.ExPostMeasureRequest.ExPostMeasureContext;
    using ExPostMeasureContextDates = Recco2.Dto.RealizedMeasures.ExPostMeasureRequest.ExPostMeasureContextDates;
    using ExPostMeasureContextEntry = Recco2.Dto.RealizedMeasures.ExPostMeasureRequest.ExPostMeasureContextEntry;
    using ExPostMeasureStrategy = Recco2.Dto.RealizedMeasures.ExPostMeasureRequest.ExPostMeasureStrategy;

    public class ExPostMeasureParameters : BaseMeasureParameters
    {
        /// <summary>
        /// Non-nullable, so an unset start date is the DateTime default value and is still
        /// formatted into the request.
        /// </summary>
        public DateTime StartDate { get; set; }
        
        public DateTime? EndDate { get; set; }
        
        public RebalancingFrequency RebalancingFrequency { get; set; }
        
        public SamplingFrequency SamplingFrequency { get; set; }
        
        public int? MetricPeriod { get; set; }
        
        public bool? Annualized { get; set; }

        public IEnumerable<ExPostMeasureRequest> ToExPostMeasureRequest()
        {
            // The measure name serves as both the entry key and the measure. MeasureType and
            // Annualized fall back to their defaults when null.
            var context = new ExPostMeasureContext
            {
                Measures = new List<ExPostMeasureContextEntry>
                {
                    new ExPostMeasureContextEntry
                    {
                        Key = Measure,
                        Measure = Measure,
                        MeasureType = MeasureType?.Name ?? Defaults.MeasureType.Name,
                        Annualized = Annualized ?? Defaults.Annualized	
                    }
                },
                Dates = new ExPostMeasureContextDates
                {
                    Start = StartDate.FormatDate(),
                    End = EndDate?.FormatDate()
                }
            };
            
            // A null RebalancingFrequency gives a null Rebalancing name rather than a default.
            var strategy = new ExPostMeasureStrategy
            {				
                Rebalancing = RebalancingFrequency?.Name,
            };

            var portfolios = Resources.BuildMultiplePortfolioWith(Amounts, Currency, AmountScheme, GetBatchLimit());
            foreach (var portfolio in portfolios)
            {
                yield return new ExPostMeasureRequest { Context = context, Strategy = strategy, Portfolio = portfolio};
            }
        }
    }
}
