/*
 * Response shapes for the risk factors exposures call. Each result extends MetricResult, so it
 * keeps the key, status and value. It adds lists of risk-free and risky zero-coupon bonds, a list
 * of underlying data and one cash entry. Risky bonds and underlyings both use the shared PublicIds
 * type for their identifiers.
 */
using System.Collections.Generic;

namespace Ixdaria.Rexcel.Recco2.Dto.RiskFactorsExposures
{
    public class RiskFactorsExposuresResponse
    {
        public IReadOnlyList<RiskFactorsExposuresResult> Results { get; set; }
    }

    public class RiskFactorsExposuresResult : MetricResult {
        public IReadOnlyList<RiskFreeZCBond> RiskFreeZCBonds { get; set; }
        public IReadOnlyList<RiskyZCBond> RiskyZCBonds { get; set; }
        public IReadOnlyList<UnderlyingData> Underlyings { get; set; }
        public Cash Cash { get; set; }
    }
    
    /// <summary>
    /// Base for both bond kinds, so risk-free and risky bonds carry time to maturity and value
    /// under the same property names.
    /// </summary>
    public class RiskBond
    {
        public double TimeToMaturity { get; set; }
        public double Value { get; set; }
    }

    public class RiskFreeZCBond : RiskBond
    {
        public string Currency { get; set; }
    }
    
    public class RiskyZCBond : RiskBond
    {
        public string Issuer { get; set; }
        public PublicIds PublicIds { get; set; }
    }
    
    public class PublicIds
    {
        public string Isin { get; set; }
        public string Name { get; set; }
        public string Lei { get; set; }
    }
    

    public class UnderlyingData
    {
        public string Underlying { get; set; }
        public PublicIds PublicIds { get; set; }
        public string UnderlyingType { get; set; }
        public double Spot { get; set; }
        public double Volatility { get; set; }
    }

    public class Cash
    {
        public string Currency { get; set; }
        public double Value { get; set; }
    }
}
