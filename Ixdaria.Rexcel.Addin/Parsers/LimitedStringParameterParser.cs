using System;
using System.Linq;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class LimitedStringParameterParser
    {
        /// <summary>
        /// Handle limited string parameter.
        /// </summary>
        /// <param name="rawValue">The raw value of the parameter.</param>
        /// <param name="parameterAttribute">The ElExcelArgument strategy which limit the values.</param>
        /// <returns>The value of the parameter or null if not set.</returns>
        /// <exception cref="InvalidParameterException">Throw if value not valid within limited values.</exception>
        public static string Parse(object rawValue, ElExcelArgumentAttribute parameterAttribute)
        {
            if (ExcelUtils.IsEmpty(rawValue)) return null;

            // Input is lowercased before matching, so AllowedValues must hold lowercase strings.
            // The lowercased form is what gets returned.
            var value = rawValue.ToString().Trim().ToLowerInvariant();

            // Each allowed value is compared with plain Equals, so the match is exact.
            if (parameterAttribute.AllowedValues.Any(allowedValue => allowedValue.Equals(value))) return value;

            throw new InvalidParameterException(parameterAttribute, rawValue.ToString());
        }
    }
}
