/*
 * Builds performance-measure requests carrying a method type string, one per portfolio, and
 * refuses an absolute measure type for a weighted portfolio. Because the builder is an iterator,
 * that check runs only when enumeration starts.
 */
using Ixdaria.Rexcel.Common.Error;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    using System.Collections.Generic;
    using Recco2.Dto;
    using Recco2.Dto.PerformanceMeasure;

    public class PerformanceMeasureParameters : BaseMeasureParameters
    {
        public string MethodType { get; set; }

        /// <summary>
        /// The context and method objects are built once and shared by every request. MethodType is
        /// passed through as given, including null.
        /// </summary>
        public IEnumerable<PerformanceMeasureRequest> ToPerformanceMeasureRequests()
        {
            Validate();
            
            var context = new PerformanceMeasureRequest.PerformanceMeasureContext { MeasureType = MeasureType.Name };
            var method = new PerformanceMeasureRequest.PerformanceMeasureMethod() { Type = MethodType };

            var portfolios = Resources.BuildMultiplePortfolioWith(Amounts, Currency, AmountScheme, GetBatchLimit());
            foreach (var portfolio in portfolios)
            {
                yield return new PerformanceMeasureRequest { Context = context, Method = method, Portfolio = portfolio };
            }
        }

        private void Validate()
        {
            // Weighted amounts combined with an absolute measure type is the only rejected
            // combination; all others pass.
            if (AmountScheme.IsWeight() && MeasureType.IsAbsolute())
            {
                throw new RexcelKnownException("An absolute measure type cannot be computed for a weighted portfolio");
            }
        }
    }
}
