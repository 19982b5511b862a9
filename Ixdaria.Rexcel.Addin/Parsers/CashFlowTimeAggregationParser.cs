/*
 * Reads the optional cash-flow time aggregation, defaulting to Daily when empty, and accepts only
 * Monthly or Daily by matching the lowered input against each enum name.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters;
using Ixdaria.Rexcel.Addin.Utils;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class CashFlowTimeAggregationParser
    {
        /// <summary>
        /// Nullable elements let FirstOrDefault return null when nothing matches, instead of the
        /// enum's default member, which would be indistinguishable from a real match.
        /// </summary>
        private static readonly List<CashFlowTimeAggregation?> CashFlowTimeAggregations = new List<CashFlowTimeAggregation?>
            { CashFlowTimeAggregation.Monthly, CashFlowTimeAggregation.Daily };

        public static CashFlowTimeAggregation Parse(object rawValue)
        {
            if (ExcelUtils.IsEmpty(rawValue)) return CashFlowTimeAggregation.Daily;

            var value = rawValue.ToString().Trim().ToLowerInvariant();

            var parsedTimeAggregation = CashFlowTimeAggregations.FirstOrDefault(timeAggregation => timeAggregation.ToString().ToLowerInvariant() == value);

            if (parsedTimeAggregation == null)
                throw new InvalidParameterException(Parameters.TimeAggregation, rawValue.ToString());

            return parsedTimeAggregation.Value;
        }
    }
}
