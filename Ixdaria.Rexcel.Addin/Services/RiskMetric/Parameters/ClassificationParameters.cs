/*
 * Builds one classification request whose only content is a single portfolio made from the shared
 * resource inputs, with no validation and no splitting into batches.
 */
namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    using Recco2.Dto;
    using Recco2.Dto.Classification;

    public class ClassificationParameters : BaseRiskMetricParameters
    {
        public ClassificationRequest ToClassificationRequest()
        {
            return new ClassificationRequest
            {
                Portfolio = Resources.BuildPortfolioWith(Amounts, Currency, AmountScheme),
            };
        }
    }
}
