/*
 * Adds measure name, calculation level and measure type to the shared risk-metric inputs, and
 * derives a batch limit from the calculation level.
 */
using Ixdaria.Rexcel.Recco2;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters
{
    public class BaseMeasureParameters : BaseRiskMetricParameters
    {
        public string Measure { get; set; }

        public CalculationLevel CalculationLevel { get; set; }
        
        public MeasureType MeasureType { get; set; }

        /// <summary>
        /// Position level gives Recco2Client.PositionsLimit; any other level gives null.
        /// </summary>
        protected int? GetBatchLimit()
        {
            return CalculationLevel.IsPositions() ? Recco2Client.PositionsLimit : (int?) null;
        }
    }
}
