/*
 * Turns a raw Excel cell value into one of the two AmountScheme values, or null for an empty cell.
 * The lookup table is built once in the static constructor and keyed by each scheme's lower-cased
 * Name, so matching ignores case.
 */
using System.Collections.Generic;
using Ixdaria.Rexcel.Addin.ExcelFunctions.Attributes;
using Ixdaria.Rexcel.Addin.Utils;
using Ixdaria.Rexcel.Recco2.Enums;

namespace Ixdaria.Rexcel.Addin.Parsers
{
    public static class AmountSchemeParser
    {
        /// <summary>
        /// Holds only Quantity and Weight, so any other text fails to parse.
        /// </summary>
        private static readonly Dictionary<string, AmountScheme> AmountSchemes;

        static AmountSchemeParser()
        {
            AmountSchemes = new Dictionary<string, AmountScheme>();
            AmountSchemes.Add(AmountScheme.Quantity.Name.ToLowerInvariant(), AmountScheme.Quantity);
            AmountSchemes.Add(AmountScheme.Weight.Name.ToLowerInvariant(), AmountScheme.Weight);
        }

        public static AmountScheme Parse(object rawAmountScheme, ElExcelArgumentAttribute parameterAttribute)
        {
            if (ExcelUtils.IsEmpty(rawAmountScheme))
            {
                return null;
            }

            // Trimming and lower-casing make " Weight " and "WEIGHT" hit the same key as "weight",
            // provided AmountScheme.Weight.Name lower-cases to that.
            string amountSchemeName = rawAmountScheme.ToString().Trim().ToLowerInvariant();
            if (AmountSchemes.ContainsKey(amountSchemeName))
            {
                return AmountSchemes[amountSchemeName];
            }

            throw new InvalidParameterException(parameterAttribute, rawAmountScheme.ToString());
        }
    }
}
