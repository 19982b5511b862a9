/*
 * Yields one risk-factor exposures request per portfolio built from the shared resource inputs,
 * with no validation.
 */
using System.Collections.Generic;
using Ixdaria.Rexcel.Addin.Models;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    using Recco2.Dto;
    using Recco2.Dto.RiskFactorsExposures;

    public class RiskFactorsExposuresParameters : BaseMeasureParameters
    {
        public bool AggregatedView { get; set; }

        public bool AddHeaderRow { get; set; }

        public List<ExposureType> ExposureTypes { get; set; }

        /// <summary>
        /// Each request holds only its portfolio, so AggregatedView, AddHeaderRow and ExposureTypes
        /// do not change what is sent.
        /// </summary>
        public IEnumerable<RiskFactorsExposuresRequest> ToRiskFactorsExposuresRequests()
        {
            var portfolios = Resources.BuildMultiplePortfolioWith(Amounts, Currency, AmountScheme, GetBatchLimit());
            foreach (var portfolio in portfolios)
            {
                yield return new RiskFactorsExposuresRequest { Portfolio = portfolio };
            }
        }
    }
}
