/*
 * Request body for the risk factors exposures call, wrapping a single portfolio.
 */
namespace Ixdaria.Rexcel.Recco2.Dto.RiskFactorsExposures
{
    public class RiskFactorsExposuresRequest
    {
        public Portfolio Portfolio { get; set; }
    }
}
