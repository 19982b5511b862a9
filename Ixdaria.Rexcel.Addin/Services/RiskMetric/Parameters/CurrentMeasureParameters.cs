/*
 * Turns the shared resource inputs into current-measure requests, one per portfolio returned by
 * the batching builder, all sharing one context object.
 */
namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    using System.Collections.Generic;
    using Recco2.Dto;
    using Recco2.Dto.CurrentMeasure;

    public class CurrentMeasureParameters : BaseMeasureParameters
    {
        /// <summary>
        /// MeasureType is read without a null fallback, so it must be set before enumeration; the
        /// iterator only reads it on the first MoveNext.
        /// </summary>
        public IEnumerable<CurrentMeasureRequest> ToCurrentMeasureRequests()
        {
            var context = new CurrentMeasureRequest.CurrentMeasureContext { MeasureType = MeasureType.Name };

            var portfolios = Resources.BuildMultiplePortfolioWith(Amounts, Currency, AmountScheme, GetBatchLimit());
            foreach (var portfolio in portfolios)
            {
                yield return new CurrentMeasureRequest { Context = context, Portfolio = portfolio };
            }
        }
    }
}
