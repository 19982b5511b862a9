/*
 * Reads an optional confidence level and normalises it to a fraction, returning null when empty.
 */
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Extensions;
using Ixdaria.Rexcel.Addin.Utils;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class ConfidenceLevelParser
    {
        public static double? Parse(object rawConfidenceLevel)
        {
            if(ExcelUtils.IsEmpty(rawConfidenceLevel)) return default;

            var value = rawConfidenceLevel.ToDouble(Parameters.ConfidenceLevel);

            // Two scales are accepted: 80 to 100 is read as a percent (95 → 0.95), and above 0 up
            // to 1 as a fraction (0.99 stays 0.99); 50 or 0 fall through and throw.
            if (80 <= value && value <= 100) return value / 100;

            if (0 < value && value <= 1) return value;

            throw new InvalidParameterException(Parameters.ConfidenceLevel, rawConfidenceLevel.ToString(), "The field required a valid decimal or percent format.");
        }
    }
}
