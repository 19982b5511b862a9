using System;
using System.Collections.Generic;
using System.Linq;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class ValueParser
    {
        /// <summary>
        /// Each listed string is removed wherever it occurs before parsing, not only as a prefix.
        /// </summary>
        public static readonly List<string> EscapedCharacters = new List<string> { "'" };

        public static double? Parse(object value, ElExcelArgumentAttribute parameterAttribute = null, double? defaultEmptyValue = default)
        {
            // An empty cell skips parsing and yields defaultEmptyValue, which is null unless a
            // caller passes one.
            if (ExcelUtils.IsEmpty(value)) return defaultEmptyValue;

            var trimmedValue = value.ToString().Trim();
            // Every occurrence is stripped after trimming, so " '12.5 " parses as "12.5" and
            // "1'000" as "1000".
            var cleanedValue = EscapedCharacters.Aggregate(trimmedValue, (current, escapedCharacter) => current.Replace(escapedCharacter, ""));

            return PrimitiveParser.ParseDouble(cleanedValue, parameterAttribute);
        }

        /// <summary>
        /// When ExcelUtils.IsEmpty reports the list empty, the result is null, not an empty list;
        /// if required, ThrowMissingParameter is called first. Weights pass required with default
        /// 0, so blank weight cells become 0 while blank prices or quantities stay null.
        /// </summary>
        private static List<double?> ParseAll(IEnumerable<object> values, bool required, double? defaultValue = default, ElExcelArgumentAttribute parameterAttribute = null)
        {
            if (ExcelUtils.IsEmpty(values))
            {
                if (required) ExcelUtils.ThrowMissingParameter(parameterAttribute);

                return null;
            }

            // Output keeps input order and length; blank elements map to defaultValue instead of
            // being dropped.
            return values.Select(amount => Parse(amount, parameterAttribute, defaultValue)).ToList();
        }

        /// <summary>
        /// Handle Double parameter.
        /// </summary>
        /// <param name="quantity">The value of the parameter to parse</param>
        /// <param name="parameterAttribute">The type of Parameter to parse Quantity or Amount.</param>
        /// <returns>The value of the Double or null.</returns>
        public static double? ParseQuantity(object quantity, ElExcelArgumentAttribute parameterAttribute = null) => Parse(quantity,
            parameterAttribute ?? Parameters.Quantity);

        /// <summary>
        /// Handle Prices array parameter.
        /// </summary>
        /// <param name="prices">The prices parameter to parse</param>
        /// <returns>The value of the Double or null.</returns>
        public static List<double?> ParseAllPrices(IEnumerable<object> prices) =>
            ParseAll(prices, false, parameterAttribute: Parameters.Prices);

        /// <summary>
        /// Handle quantity array parameter.
        /// </summary>
        /// <param name="quantities">The quantity to parse Quantity or Amount.</param>
        /// <param name="parameterAttribute">The type of Parameter to parse Quantities or Amounts.</param>
        /// <returns>The value of the Double or null.</returns>
        public static List<double?> ParseAllQuantities(IEnumerable<object> quantities, ElExcelArgumentAttribute parameterAttribute = null) =>
            ParseAll(quantities, false, parameterAttribute: parameterAttribute ?? Parameters.Quantities);

        /// <summary>
        /// Handle Double parameter.
        /// </summary>
        /// <param name="weights">The value of the parameter to parse</param>
        /// <param name="parameterAttribute">The type of Parameter to parse Quantity or Amount.</param>
        /// <returns>The value of the Double or null.</returns>
        public static List<double?> ParseAllWeights(IEnumerable<object> weights, ElExcelArgumentAttribute parameterAttribute = null) =>
            ParseAll(weights, true, 0, parameterAttribute ?? Parameters.Weights);
    }
}
