/*
 * Reads an optional rebalancing frequency, defaulting to None when empty, and otherwise requires
 * one of the four listed frequencies.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class RebalancingFrequencyParser
    {
        private static readonly List<RebalancingFrequency> RebalancingFrequencies = new List<RebalancingFrequency> { RebalancingFrequency.None, RebalancingFrequency.Monthly, RebalancingFrequency.Quarterly, RebalancingFrequency.Annually };

        public static RebalancingFrequency Parse(object rawValue)
        {
            if (ExcelUtils.IsEmpty(rawValue)) return RebalancingFrequency.None;

            var value = rawValue.ToString().Trim().ToLowerInvariant();

            // The input is lower-cased and compared with == against each Name, so a match needs
            // the Name itself to be lower case; "Monthly" is compared as "monthly".
            var rebalancingFrequency = RebalancingFrequencies.FirstOrDefault(frequency => frequency.Name == value);

            return rebalancingFrequency
                   ?? throw new InvalidParameterException(Parameters.RebalancingFrequency, rawValue.ToString());
        }
    }
}
