/*
 * Reads a mandatory shock type and returns Relative or Absolute by comparing the trimmed text with
 * each name regardless of case.
 */
using System;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class ShockTypeParser
    {
        public static ShockType Parse(object rawShockType)
        {
            // Empty input is sent to ThrowMissingParameter before any text handling.
            if (ExcelUtils.IsEmpty(rawShockType)) ExcelUtils.ThrowMissingParameter(Parameters.ShockType);

            var trimmedShockType = rawShockType.ToString().Trim().ToLower();

            if (IsRelative(trimmedShockType)) return ShockType.Relative;

            if (IsAbsolute(trimmedShockType)) return ShockType.Absolute;

            // The error quotes the raw argument, untrimmed and in its original case, so the user
            // sees what they typed.
            throw new InvalidParameterException(Parameters.ShockType, rawShockType.ToString());
        }

        private static bool IsRelative(string shockType) =>
            shockType.Equals(ShockType.Relative.Name, StringComparison.InvariantCultureIgnoreCase);

        private static bool IsAbsolute(string shockType) =>
            shockType.Equals(ShockType.Absolute.Name, StringComparison.InvariantCultureIgnoreCase);
    }
}
