/*
 * Maps a mandatory text argument to one of three CalculationLevel values by comparing it, trimmed,
 * with each level's Name while ignoring case.
 */
using System;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class CalculationLevelParser
    {
        public static CalculationLevel Parse(object rawCalculationLevel, ElExcelArgumentAttribute parameterAttribute = default)
        {
            ExcelUtils.CheckMandatoryParameter(rawCalculationLevel, parameterAttribute ?? Parameters.CalculationsLevel);

            // The comparisons below ignore case anyway, so the lowered text matters only as the
            // value shown in the error: " Positions " matches, while "Position" throws quoting
            // "position".
            var trimmedCalculationLevel = rawCalculationLevel?.ToString()?.Trim()?.ToLower();

            if (IsPositions(trimmedCalculationLevel)) return CalculationLevel.Positions;

            if (IsContributions(trimmedCalculationLevel)) return CalculationLevel.Contributions;

            if (IsPortfolio(trimmedCalculationLevel)) return CalculationLevel.Portfolio;

            // The default attribute is applied again here, so the error names the same parameter
            // as the mandatory check above.
            throw new InvalidParameterException(parameterAttribute ?? Parameters.CalculationsLevel, trimmedCalculationLevel);
        }

        private static bool IsPositions(string calculationLevel) =>
            calculationLevel.Equals(CalculationLevel.Positions.Name, StringComparison.InvariantCultureIgnoreCase);

        private static bool IsContributions(string calculationLevel) =>
            calculationLevel.Equals(CalculationLevel.Contributions.Name, StringComparison.InvariantCultureIgnoreCase);

        private static bool IsPortfolio(string calculationLevel) =>
            calculationLevel.Equals(CalculationLevel.Portfolio.Name, StringComparison.InvariantCultureIgnoreCase);
    }
}
