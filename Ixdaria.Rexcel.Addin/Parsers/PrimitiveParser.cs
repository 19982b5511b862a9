/*
 * Parses optional int, double and bool arguments from their text form. Empty input returns null,
 * and a FormatException becomes an InvalidParameterException with a hint for the user.
 */
using System;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class PrimitiveParser
    {
        public static int? ParseInt(object rawInt, ElExcelArgumentAttribute parameterAttribute = null)
        {
            if (ExcelUtils.IsEmpty(rawInt)) return null;

            try
            {
                // Parsing goes through ToString under the current culture, so a numeric cell of 3
                // parses, while 3.5 or "abc" raises FormatException.
                return int.Parse(rawInt.ToString());
            }
            catch (FormatException)
            {
                throw new InvalidParameterException(parameterAttribute, rawInt.ToString(),
                    "The field should contain an integer number.");
            }
        }

        public static double? ParseDouble(object rawDouble, ElExcelArgumentAttribute parameterAttribute = null)
        {
            if (ExcelUtils.IsEmpty(rawDouble)) return null;

            try
            {
                return double.Parse(rawDouble.ToString());
            }
            catch (FormatException)
            {
                throw new InvalidParameterException(parameterAttribute, rawDouble.ToString(),
                    "The field should contain a number.");
            }
        }

        public static bool? ParseBool(object rawBool, ElExcelArgumentAttribute parameterAttribute = null)
        {
            if (ExcelUtils.IsEmpty(rawBool)) return null;

            try
            {
                // bool.Parse ignores case and surrounding whitespace, so a boolean cell (text
                // "True") or " false " is accepted, while "yes" or 1 is not.
                return bool.Parse(rawBool.ToString());
            }
            catch (FormatException)
            {
                throw new InvalidParameterException(parameterAttribute, rawBool.ToString(),
                    "The field should contain TRUE or FALSE value.");
            }
        }
    }
}
