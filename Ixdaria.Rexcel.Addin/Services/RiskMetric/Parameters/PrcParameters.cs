/*
 * Builds PRC requests, each carrying a methodology string and one portfolio built from the shared
 * resource inputs.
 */
namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    using System.Collections.Generic;
    using Recco2;
    using Recco2.Dto;
    using Recco2.Dto.Classification;

    public class PrcParameters : BaseRiskMetricParameters
    {
        public string Methodology { get; set; }

        public IEnumerable<PrcRequest> ToPrcRequests()
        {
            // The split uses Recco2Client.PositionsLimit rather than a GetBatchLimit value. A new
            // Prc object is made for every request, so the requests share no nested objects.
            var portfolios = Resources.BuildMultiplePortfolioWith(Amounts, Currency, AmountScheme, Recco2Client.PositionsLimit);
            foreach (var portfolio in portfolios)
            {
                yield return new PrcRequest
                {
                    Portfolio = portfolio,
                    Prc = new Prc
                    {
                        Methodology = Methodology
                    }
                };
            }
        }
    }
}
